/*
 * A wizard page for naming a group and setting its line count, characters per line and color. The
 * page binds its controls to a private DefineGroupData copy. Each time the page becomes visible,
 * it loads the shared GroupWizardData into that copy, and UpdateWizardData writes the edited
 * values back. Navigation in either direction, and the write-back, both depend on ValidateInput,
 * which checks the validation error state of the three text boxes.
 */
using DispManager.Dialogs.GroupWizard.Data;

namespace DispManager.Dialogs.GroupWizard
{
    /// <summary>
    /// Interaction logic for WizPageDefineGroup.xaml
    /// </summary>
    public partial class WizPageDefineGroup : DispManager.WizardBase.WizPageBase
    {
        #region Data members
        private readonly DefineGroupData _data = new DefineGroupData();
        private readonly GroupWizardData _wizardData;
        #endregion
        #region Constructors
        public WizPageDefineGroup(GroupWizardData wizardData)
        {
            this.InitializeComponent();
            _wizardData = wizardData;
            // Bindings target the page's own copy, so edits reach the shared wizard data only
            // through UpdateWizardData.
            this.DataContext = _data;
            NextEnabled = true;
            PrevEnabled = true;
        }
        #endregion

        #region private methods
        #region event handlers

        private void WizPageBase_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The copy is reloaded on every show, so returning to this page reflects changes made
            // elsewhere in the wizard; the two enable flags are read in here but not written back.
            if (IsVisible)
            {
                _data.ColorMulti = _wizardData.ColorMulti;
                _data.ColorRed = _wizardData.ColorRed;
                _data.GroupLines = _wizardData.GroupLines;
                _data.GroupLineChars = _wizardData.GroupLineChars;
                _data.GroupName = _wizardData.GroupName;
                _data.GroupDimensionEnabled = _wizardData.GroupDimensionEnabled;
                _data.ColorEnabled = _wizardData.ColorEnabled;
            }
        }
        #endregion
        #endregion

        #region public methods

        public override void DoBeforeShow()
        {
            base.DoBeforeShow();
        }

        public override bool DoNext()
        {
            // Leaving the page in either direction is refused while any of the three text boxes
            // has a validation error.
            return ValidateInput();
        }

        public override bool DoPrev()
        {
            return ValidateInput();
        }

        public override void UpdateWizardData()
        {
            // Invalid input is not written back at all, which leaves the shared data at its
            // previous values.
            if (ValidateInput())
            {
                _wizardData.ColorMulti = _data.ColorMulti;
                _wizardData.ColorRed = _data.ColorRed;
                _wizardData.GroupLines = _data.GroupLines;
                _wizardData.GroupLineChars = _data.GroupLineChars;
                _wizardData.GroupName = _data.GroupName;
                // The group's broadcast display goes by the group name (its DisplayInfo.Name).
                _wizardData.BroadcastDispID = _data.GroupName;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Checks if the user data in the fields is valid.
        /// </summary>
        /// <returns>true if the input is valid, false otherwise</returns>
        private bool ValidateInput()
        {
            bool hasErrors = System.Windows.Controls.Validation.GetHasError(tbGroupName)
                || System.Windows.Controls.Validation.GetHasError(tbGroupLines)
                || System.Windows.Controls.Validation.GetHasError(tbGroupChars);
            return !hasErrors;
        }
        #endregion

    }
}
