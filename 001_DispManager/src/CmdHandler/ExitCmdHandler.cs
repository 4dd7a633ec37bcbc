using System;
using System.Windows;
using System.Windows.Input;
using DispManager.Commands;
using DispManager.ViewModel;

namespace DispManager.CmdHandler
{
    /// <summary>
    /// Quits the application: closes the main window, which stores timers, layout and settings.
    /// </summary>
    internal class ExitCmdHandler
    {
        private CommandBinding _exitCmdBinding;
        private MainWndVM _mainWndVM;

        public ExitCmdHandler(MainWndVM mainWndVM)
        {
            if (mainWndVM == null)
            {
                throw new ArgumentNullException("mainWndVM");
            }
            _mainWndVM = mainWndVM;
            _exitCmdBinding = new CommandBinding(DispManagerCommands.Exit, HandleExitExecuted, HandleExitCanExecute);
        }

        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
            {
                throw new ArgumentNullException("cmdBindingElement");
            }
            cmdBindingElement.CommandBindings.Add(_exitCmdBinding);
        }

        private void HandleExitCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleExitExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Exit ends the program also when the window would otherwise go to the tray.
            _mainWndVM.CloseToTrayIcon = false;
            Application.Current.MainWindow.Close();
        }
    }
}
