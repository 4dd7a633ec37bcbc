/*
 * Declares one method, taking no arguments, that returns a DispWizardData.
 */
using DispManager.DisplayWizard.Data;

namespace DispManager.Dialogs.Interfaces
{
    public interface IDispWizardInit
    {
        DispWizardData InitData();
    }

}
