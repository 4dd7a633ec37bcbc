/*
 * Provides one routed command that edits the TCP connection list of the current display document
 * through a dialog. Setting Display also caches the same object viewed as ITcpSubDisplays, and the
 * command is enabled only while that view exists. Executing the command copies the current
 * connections into the dialog and, on OK, replaces the list with the dialog's result.
 */
using DispManager.Commands;
using DispManager.Components.Data;
using DispManager.Displays;
using DispManager.Displays.Interfaces;
using DispManager.Dialogs;
using System;

namespace DispManager.CmdHandler.Display
{
    class TcpSubDispCmdHandler
    {
        private System.Windows.Input.CommandBinding _tcpSubDispCmdBinding;
        private ITcpSubDisplays _tcpSubDisplays;
        private DisplayDoc _display;
        public DisplayDoc Display
        {
            get { return _display; }
            set
            {
                _display = value;
                // The as-cast yields null for a null value or a document without TCP sub-displays,
                // and that null disables the command.
                _tcpSubDisplays = _display as ITcpSubDisplays;
            }
        }

        public TcpSubDispCmdHandler()
        {
            _tcpSubDispCmdBinding = new System.Windows.Input.CommandBinding(
                  DispManagerCommands.TcpSubDisplays,
                  this.HandleTcpSubDisplaysExecuted,
                  this.HandleTcpSubDisplaysCanExecute);

        }
 
        public void AddCommandBindings(System.Windows.UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
            {
                throw new ArgumentNullException("cmdBindingElement");
            }
            cmdBindingElement.CommandBindings.Add(_tcpSubDispCmdBinding);
        }
         #region Event Handling
        private void HandleTcpSubDisplaysCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _tcpSubDisplays != null;
        }

        private void HandleTcpSubDisplaysExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            TcpConnectionDlg dlg = new TcpConnectionDlg();
            // Appends the document name in quotes to the dialog's own title, so a title T becomes
            // T 'Doc1'.
            string title = dlg.Title + " '" + Display.DocName + "'";
            dlg.Title = title;
            dlg.Owner = System.Windows.Application.Current.MainWindow;
            dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            foreach (TcpConnectionInfo info in _tcpSubDisplays.DispConnectionInfo)
            {
                dlg.AddTcpConnection(info);
            }

            bool? result = dlg.ShowDialog();
            if (result != null && (bool)result)
            {
                // The whole list is replaced with the dialog's result; Cancel or closing the
                // dialog leaves the existing connections untouched.
                _tcpSubDisplays.DispConnectionInfo = dlg.GetTcpConnections();
            }            
        }
        #endregion
    }
}
