using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DispManager.Dialogs
{
    /// <summary>
    /// Asks for one value: topText and bottomText frame the input box tbValue; OK is enabled only
    /// while ValidateInput accepts the typed text.
    /// </summary>
    public partial class QuestionDlg : Window
    {
        public QuestionDlg()
        {
            InitializeComponent();
            tbValue.Focus();
        }

        /// <summary>
        /// Checks the typed text; no check accepts every text.
        /// </summary>
        public Func<string, ValidationResult> ValidateInput { get; set; }

        public bool EnableCancelBtn
        {
            get { return true; }
        }

        private ValidationResult CheckInput()
        {
            return ValidateInput == null ? ValidationResult.ValidResult : ValidateInput(tbValue.Text);
        }

        private void tbValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidationResult result = CheckInput();
            errorText.Text = result.IsValid ? "" : Convert.ToString(result.ErrorContent);
        }

        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CheckInput().IsValid;
        }

        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
