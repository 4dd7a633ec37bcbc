using DispManager.WizardBase;

namespace DispManager.Dialogs.Data
{
	// Base of the dialog data classes: PropertyChanged, RaisePropertyChanged and SetProperty as for the wizard data.
	public abstract class DlgDataBase : WizardDataBase
	{
	}
}
