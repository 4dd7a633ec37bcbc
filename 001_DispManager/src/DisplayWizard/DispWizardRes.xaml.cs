/*
 * A wizard page edits the display name, line count, characters per line and color options in its
 * own DefineDispData, which is bound as its DataContext. Each time the page becomes visible, it
 * refreshes that copy from the shared DispWizardData. UpdateWizardData writes the edited values
 * back only when none of the three text boxes has a validation error. Next and Prev use the same
 * check.
 */
using DispManager.DisplayWizard.Data;
using DispManager.WizardBase;
using System.Windows;
using System.Windows.Controls;

namespace DispManager.DisplayWizard
{
    /// <summary>
    /// Interaction logic for WizPageDefineDisp.xaml
    /// </summary>
    public partial class WizPageDefineDisp : WizPageBase
    {
        #region Fields

        /// <summary>
        /// This copy is edited through the bindings, so the shared wizard data changes only in
        /// UpdateWizardData.
        /// </summary>
        private readonly DefineDispData _data = new DefineDispData();
        private readonly DispWizardData _wizardData;

        #endregion Fields

        #region ctor

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="WizPageDefineDisp"/> class.
        /// </summary>
        public WizPageDefineDisp(DispWizardData wizardData)
        {
            InitializeComponent();
            _wizardData = wizardData;
            DataContext = _data;
            NextEnabled = true;
            PrevEnabled = true;
        }

        #endregion ctor

        #region Methods

        private void WizPageBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // This runs on every show, so any edit that UpdateWizardData did not write back is
                // replaced by the shared values here.
                _data.ColorMulti = _wizardData.ColorMulti;
                _data.ColorRed = _wizardData.ColorRed;
                _data.DisplayLines = _wizardData.DisplayLines;
                _data.DispLineChars = _wizardData.DispLineChars;
                _data.DisplayName = _wizardData.DisplayName;

                // These two enable flags only flow into the page; UpdateWizardData never copies
                // them back.
                _data.DispDimensionEnabled = _wizardData.DispDimensionEnabled;
                _data.ColorEnabled = _wizardData.ColorEnabled;
            }
        }

        /// <summary>
        /// Do action before the page shows.
        /// </summary>
        public override void DoBeforeShow()
        {
            base.DoBeforeShow();
        }

        /// <summary>
        /// Do action when command "Next" is clicked.
        /// </summary>
        /// <returns>
        /// Whether the command "Next" can be executed.
        /// </returns>
        public override bool DoNext()
        {
            return ValidateInput();
        }

        /// <summary>
        /// Do action when command "Prev" is clicked.
        /// </summary>
        /// <returns>
        /// Whether the command "Prev" can be executed.
        /// </returns>
        public override bool DoPrev()
        {
            // Going back is blocked too while any field has an error, not only going forward.
            return ValidateInput();
        }

        /// <summary>
        /// Update data in wizard.
        /// </summary>
        public override void UpdateWizardData()
        {
            // If any box has an error, nothing is copied. The shared data keeps all its previous
            // values, with no partial update.
            if (ValidateInput())
            {
                _wizardData.ColorMulti = _data.ColorMulti;
                _wizardData.ColorRed = _data.ColorRed;
                _wizardData.DisplayLines = _data.DisplayLines;
                _wizardData.DispLineChars = _data.DispLineChars;
                _wizardData.DisplayName = _data.DisplayName;
            }
        }

        private bool ValidateInput()
        {
            // The |= keeps the result true once any box fails. For example, a valid name with an
            // invalid line count gives hasError true, so the method returns false.
            bool hasError = Validation.GetHasError(tbDispName);
            hasError |= Validation.GetHasError(tbDispLines);
            hasError |= Validation.GetHasError(tbDispChars);

            return !hasError;
        }

        private string GetErrors()
        {
            // Joins every validation message from the name, lines and chars boxes in that order,
            // one per line. It returns an empty string when there are no errors.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            var validationErrors = Validation.GetErrors(tbDispName);
            foreach ( var item in validationErrors)
            {
                sb.AppendLine(item.ErrorContent.ToString());
            }

            validationErrors = Validation.GetErrors(tbDispLines);
            foreach (var item in validationErrors)
            {
                sb.AppendLine(item.ErrorContent.ToString());
            }

            validationErrors = Validation.GetErrors(tbDispChars);
            foreach (var item in validationErrors)
            {
                sb.AppendLine(item.ErrorContent.ToString());
            }
            return sb.ToString();
        }

        private void SetStepName(string stepName)
        {
            // A handler of the request event must set Context, because it is used directly. The
            // name is registered under this page's runtime type.
            RequestWizContextEventArgs e = new RequestWizContextEventArgs();
            OnRequestWizContext(e);
            e.Context.SetStepName(GetType(), stepName);
        }

        #endregion Methods
    }
}
