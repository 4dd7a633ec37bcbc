/*
 * Wizard page where the user chooses the folder the display file is saved to. The page edits its
 * own bound StoreData and copies the folder from the shared wizard data each time it becomes
 * visible. UpdateWizardData writes the folder back and builds the full file name from folder,
 * display name and extension. Moving forward needs a path without binding errors and, if the
 * target file exists, the user's consent to overwrite it.
 */
using System.Windows;
using System.Windows.Controls;

using System;
using System.IO;
using System.Resources;
using System.Windows.Threading;
using DispManager.WizardBase;
using DispManager.DisplayWizard.Data;

namespace DispManager.DisplayWizard
{
	/// <summary>
	/// Interaction logic for WizPageStore.xaml
	/// </summary>
	public partial class WizPageStore : WizPageBase
	{
		private readonly DispWizardData _wizardData;
		private readonly StoreData _data = new StoreData();
		private static ResourceManager _res = new
		                                      ResourceManager("DispManager.Resources.LanguageResources.Local.DispWizard.WizPageStoreRes",
		                                                      typeof(App).Assembly);



		public WizPageStore(DispWizardData wizardData)
		{
			InitializeComponent();

			_wizardData = wizardData;
			DataContext = _data;

			NextEnabled = true;
			PrevEnabled = true;
		}



		/// <summary>
		/// Reloading on every show lets a folder set elsewhere in the wizard appear here.
		/// </summary>
		private void WizPageBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (IsVisible) {
				_data.FilePath = _wizardData.FilePath;
			}
		}



		public override void DoBeforeShow()
		{
			base.DoBeforeShow();
		}



		public override bool DoNext()
		{
			// The && stops at the first failure, so no overwrite prompt appears while the path is
			// invalid.
			return ValidateInput() && StoreFileAllowed();
		}



		public override bool DoPrev()
		{
			return ValidateInput();
		}



		public override void UpdateWizardData()
		{
			if (ValidateInput()) {
				_wizardData.FilePath = _data.FilePath;
				// Example: folder C:\Out, display name Disp1 and extension xml give
				// C:\Out\Disp1.xml.
				_wizardData.FullFileName = _data.FilePath + Path.DirectorySeparatorChar +
				                           _wizardData.DisplayName + "."
				                           + _wizardData.FileExtension;
			}
		}



		private void btnBrowse_Click(object sender, RoutedEventArgs e)
		{
			if (!ValidateInput()) return;

			Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.Filter = _wizardData.FileFilter;

			// *** Make sure the path has no DirectorySeparatorChar characters at its end ***
			_data.FilePath = _data.FilePath.TrimEnd(Path.DirectorySeparatorChar);
			// The dialog opens on the current folder with the display name as the file name.
			dlg.FileName = _data.FilePath + Path.DirectorySeparatorChar + _wizardData.DisplayName;

			try {
				if (dlg.ShowDialog() == true) {
					String fileName = Path.GetFileNameWithoutExtension(dlg.FileName);
					// Whatever name the user types in the dialog also renames the display, without
					// its extension.
					_wizardData.DisplayName = fileName;
					String filePath = Path.GetDirectoryName(dlg.FileName);
					_data.FilePath = filePath.TrimEnd(Path.DirectorySeparatorChar);
				}
			} catch (InvalidOperationException) {
				MessageBox.Show(_res.GetString("msgErrInvalidPath"),
				                App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}



		/// <summary>
		/// Only the WPF binding validation state of tbPath is checked here.
		/// </summary>
		private bool ValidateInput()
		{
			// *** FilePath ***
			bool error = Validation.GetHasError(tbPath);
			return !error;
		}



		private bool StoreFileAllowed()
		{
			if (File.Exists(_wizardData.FullFileName)) {
				String msg = string.Format(_res.GetString("msgErrFileExistent"),
				                           _wizardData.FullFileName);
				MessageBoxResult res = MessageBox.Show(msg, App.Resx.GetString("appName"),
				                                       MessageBoxButton.YesNo,
				                                       MessageBoxImage.Warning);
				// Any answer other than Yes blocks moving forward.
				return res == MessageBoxResult.Yes;
			}
			return true;
		}
	}
}
