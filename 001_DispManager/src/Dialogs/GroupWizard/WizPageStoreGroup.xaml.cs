using System.IO;
using System.Windows;

using Microsoft.Win32;

using DispManager.Dialogs.GroupWizard.Data;

using DispManager.WizardBase;

namespace DispManager.Dialogs.GroupWizard
{
    /// <summary> 
    /// Interaction logic for WizPageStoreGroup.xaml 
    /// </summary>
    public partial class WizPageStoreGroup : WizPageBase
    {
        /// <summary>
        /// Shared with the other wizard pages; this page reads FilePath from it and writes
        /// FilePath, FullFileName and GroupName back.
        /// </summary>
        private readonly GroupWizardData _wizardData;
        /// <summary>
        /// Page-local copy that the path TextBox binds to; it reaches the wizard data only through
        /// UpdateWizardData.
        /// </summary>
        private readonly StoreGroupData _data = new StoreGroupData();

        /// <summary>
        /// Creates a new instance of WizPageStoreGroup with a reference to wizard data.
        /// </summary>
        /// <param name="wizardData">The group wizard data</param>
        public WizPageStoreGroup(GroupWizardData wizardData)
            : base()
        {
            // Required to initialise variables 
            InitializeComponent();

            _wizardData = wizardData;
            // The TextBox binds to _data, not to the shared wizard data, so typing does not change
            // the wizard data until the page is left.
            this.DataContext = _data;
            NextEnabled = true;
            PrevEnabled = true;
        }


        private void WizPageBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // The path is reloaded each time the page becomes visible, so edits made elsewhere
                // in the wizard show up here.
                _data.FilePath = _wizardData.FilePath;
            }
        }

        /// <summary>
        /// Is called before UserControl is shown, override to do initialisation stuff
        /// </summary>
        public override void DoBeforeShow()
        {
            base.DoBeforeShow();
        }

        /// <summary>
        /// Is called before next page is shown.
        /// </summary>
        /// <returns>True if it is allowed to show next page</returns>
        public override bool DoNext()
        {
            // Validation comes first, so the overwrite question is only asked for a valid path.
            // FullFileName must already be current for the existence check.
            return ValidateInput() && StoreFileAllowed();
        }

        /// <summary>
        /// Is called before previous page is shown.
        /// </summary>
        /// <returns>True if it is allowed to show next page</returns>
        public override bool DoPrev()
        {
            // Going back is blocked only by a binding error, not by an existing file.
            return ValidateInput();
        }

        /// <summary>
        /// Writes data of this WizPage to the wizard data.
        /// </summary>
        public override void UpdateWizardData()
        {
            // An invalid path leaves the wizard data unchanged.
            if (ValidateInput())
            {
                _wizardData.FilePath = _data.FilePath;
                // For example, path C:\Groups, group Lobby and extension grp give
                // C:\Groups\Lobby.grp. The path must have no trailing separator, or the result
                // contains a doubled one.
                _wizardData.FullFileName = _data.FilePath + Path.DirectorySeparatorChar + _wizardData.GroupName 
                    + "." + _wizardData.FileExtension;
            }
        }


        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // If the typed path fails validation, no dialog is opened.
            if (!ValidateInput()) return;

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = _wizardData.FileFilter;
            // The trailing separator is trimmed so the joined default name contains a single
            // separator.
            _data.FilePath = _data.FilePath.TrimEnd(Path.DirectorySeparatorChar);
            dlg.FileName = (_data.FilePath + Path.DirectorySeparatorChar + _wizardData.GroupName);

            try
            {
                if (dlg.ShowDialog() == true)
                {
                    // The chosen file name without its extension becomes the new group name, so
                    // the extension always comes from the wizard data.
                    string name = Path.GetFileNameWithoutExtension(dlg.FileName);
                    _wizardData.GroupName = name;
                    // The broadcast ID follows the group name, also in the clients chosen before.
                    foreach (DispManager.Dialogs.Data.BroadcastClientItem client in _wizardData.GroupClients)
                    {
                        if (client.BroadcastDispIDs.Remove(_wizardData.BroadcastDispID))
                            client.BroadcastDispIDs.Add(name);
                    }
                    _wizardData.BroadcastDispID = name;
                    string pathName = Path.GetDirectoryName(dlg.FileName);
                    // The path is stored without a trailing separator, which keeps the join in
                    // UpdateWizardData consistent.
                    _data.FilePath = pathName.TrimEnd(Path.DirectorySeparatorChar);
                }
            }
            catch (System.InvalidOperationException)
            {
                // Reached when the dialog rejects the preset FileName, for example because the
                // path has an invalid format.
                MessageBox.Show(_res.GetString("msgErrInvalidPath"), App.Resx.GetString("appName"), MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }

        
        private bool ValidateInput()
        {
            // This relies on the binding's ValidatesOnDataErrors, so it reflects the data object's
            // own IDataErrorInfo check.
            bool hasError = System.Windows.Controls.Validation.GetHasError(tbPath);
            return !hasError;
        }

        private bool StoreFileAllowed()
        {
            if (File.Exists(_wizardData.FullFileName))
            {
                string msg = string.Format(_res.GetString("msgErrFileExistent"), _wizardData.FullFileName);
                MessageBoxResult result = MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation);

                // Answering No keeps the wizard on this page. Yes allows the existing file to be
                // overwritten.
                return result == MessageBoxResult.Yes;
            }
            else
            {
                return true;
            }
        }

        private static System.Resources.ResourceManager _res =
            new System.Resources.ResourceManager("DispManager.Resources.LanguageResources.Local.GroupWizard.WizPageStoreGroupRes"
            , typeof(App).Assembly);
    }

}
