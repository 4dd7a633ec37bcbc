/*
 * Modal WPF dialog for advanced modem settings that edits a CommunicationTabData taken from its
 * DataContext and can be left only through the OK command. OK sets DialogResult to true, which
 * ends ShowDialog. The cancel command reports itself as never executable. Window_Closing vetoes
 * any close attempted before DialogResult has a value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DispManager.Dialogs.Data.DisplayProperties;

namespace DispManager.Dialogs
{
    public partial class ModemAdvDlg : Window
    {
        public bool EnableCancelBtn { get { return false; } }

        public ModemAdvDlg()
        {
            InitializeComponent();
        }

        private void HandleOkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleOkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void HandleCancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        private void HandleCancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //Cancel: Close Dialog returning false
            DialogResult = false;
        }

        private void buttonDefault_Click(object sender, RoutedEventArgs e)
        {
            // DataContext must be a CommunicationTabData; any other value leaves vm null and the
            // assignments below throw.
            CommunicationTabData vm = DataContext as CommunicationTabData;

            vm.ModemInitExt = "M0";
            vm.ModemConnectTout = 90;
            vm.ModemAutoDisconnectTime = 60;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!DialogResult.HasValue)
            {
                e.Cancel = true;
            }
        }
    }
}
