/*
 * Shows a modal dialog with one check box and three radio buttons. OK copies each control's
 * current checked state into its bound source and then closes with a true result. Cancel closes
 * with a false result without making these copies. Both commands can always run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace DispManager.Dialogs
{
    /// <summary>
    /// Interaction logic for DevAdrAdvDlg.xaml
/// </summary>
    public partial class DevAdrAdvDlg : Window
    {
        #region Properties

        /// <summary>
        /// Always true; there is no setter or state behind it.
        /// </summary>
        public bool EnableCancelBtn
        {
            get
            {
                return true;
            }
        }

        #endregion Properties

        #region ctor

        public DevAdrAdvDlg()
        {
            InitializeComponent();
        }

        #endregion ctor

        #region Handler

        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Each of these four controls must have IsChecked bound, because GetBindingExpression
            // returns null when there is no binding and the result is used directly.
            BindingExpression be = enableDevAdr.GetBindingExpression(CheckBox.IsCheckedProperty);
            be.UpdateSource();
            be = adrDigits1.GetBindingExpression(RadioButton.IsCheckedProperty);
            be.UpdateSource();
            be = adrDigits2.GetBindingExpression(RadioButton.IsCheckedProperty);
            be.UpdateSource();
            be = adrDigits3.GetBindingExpression(RadioButton.IsCheckedProperty);
            be.UpdateSource();
            // This comes after the copies so the sources already hold the chosen values when
            // ShowDialog returns true to the caller.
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
        #endregion Handler
    }
}
