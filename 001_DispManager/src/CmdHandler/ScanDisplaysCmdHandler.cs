using System;
using System.Windows;
using System.Windows.Input;
using DispManager.Commands;
using DispManager.Dialogs;

namespace DispManager.CmdHandler
{
    /// <summary>
    /// Handler für die Anzeigenerkennung
    /// </summary>
    class ScanDisplaysCmdHandler
    {
        public ScanDisplaysCmdHandler()
        {
            // DispManagerCommand.ScanDisplays Binding
            _scanDispCmdBinding = new CommandBinding(
                DispManagerCommands.ScanDisplays,
                new ExecutedRoutedEventHandler(HandleScanDispExecuted),
                new CanExecuteRoutedEventHandler(HandleScanDispCanExecute));
        }

        #region Verwendung als Command-Handler

        /// <summary>
        /// Handled das Hinzufügen notwendiges CommandBinding des uIelement-Paramters.
        /// </summary>
        /// <param name="cmdBindingElement">Enthält das UIElement-Objekt zum registrieren
        /// des CommandBindings</param>
        /// <exception cref="System.ArgumentNullException">cmdBindingElement ist null.</exception>
        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
            {
                throw new ArgumentNullException("cmdBindingElement");
            }

            // Anpassungen der CommandBinding-Auflösung von cmdBindingElement
            // sofern notwendig wie Methode trivial kann entfallen werden
            cmdBindingElement.CommandBindings.Add(_scanDispCmdBinding);
        }

        #endregion

        #region CommandBinding-Handler

        /// <summary>
        /// Wird aufgerufen damit entschieden werden kann ob der CommandHandler
        /// Funktionsfähig ist.
        /// </summary>
        /// <param name="sender">Referenz auf den Sender des Ereignisses</param>
        /// <param name="e">EventArgs des CommandBindings/CanExecuteRoutedEventHandler.</param>
        private void HandleScanDispCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always executable, because the scan needs no target or state.
            e.CanExecute = true;
        }

        /// <summary>
        /// Methode die den <see cref="Dialogs.DispScannerDlg"/> startet.
        /// </summary>
        /// <param name="sender">Referenz auf den Sender des Ereignisses</param>
        /// <param name="e">EventArgs des CommandBindings/ExecutedRoutedEventHandler</param>
        private void HandleScanDispExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DispScannerDlg dlg = new DispScannerDlg();

            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Modal, so the main window is blocked while the scan dialog is open.
            dlg.ShowDialog();
        }

        #endregion

        #region Private Felder

        private CommandBinding _scanDispCmdBinding;

        #endregion
    }
}
