using System;
using System.Windows;
using System.Windows.Input;
using DispManager.Commands;
using DispManager.Components.Interfaces;
using DispManager.Dialogs;

namespace DispManager.CmdHandler
{
    /// <summary>
    /// Handler für die Anzeigenerkennung
    /// </summary>
    class ExtSerPortCmdHandler
    {
        #region Eigenschaften

        public IExtSerPortCmdTarget ExtSerPortTarget
        {
            get;
            set;
        }

        #endregion

        #region Konstruktoren

        public ExtSerPortCmdHandler()
        {
            // XCBoardCommands.ExtSerPort Binding
            _extSerPortCmdBinding = new CommandBinding(
                XCBoardCommands.ExtSerPort,
                new ExecutedRoutedEventHandler(HandleExtSerPortExecuted),
                new CanExecuteRoutedEventHandler(HandleExtSerPortCanExecute));
        }

        #endregion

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
            cmdBindingElement.CommandBindings.Add(_extSerPortCmdBinding);
        }

        #endregion

        #region CommandBinding-Handler

        private void HandleExtSerPortCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only after a target has been assigned, which is why Executed
            // can use ExtSerPortTarget without a null check.
            e.CanExecute = (ExtSerPortTarget != null);
        }

        /// <summary>
        /// Methode die den <see cref="Dialogs.ExtSerPortDlg"/> zum Konfigurieren
        /// des Anzeigenerkennungs-Ports startet.
        /// </summary>
        /// <param name="sender">Referenz auf den Sender des Ereignisses</param>
        /// <param name="e">EventArgs des CommandBindings/ExecutedRoutedEventHandler</param>
        private void HandleExtSerPortExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ExtSerPortDlg dlg = new ExtSerPortDlg();

            string title = dlg.Title + " '" + ExtSerPortTarget.TargetName + "'";
            dlg.Title = title;
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Dialog mit Daten füllen 
            dlg.Data.ComPort = ExtSerPortTarget.SerPort;
            dlg.Data.Activated = ExtSerPortTarget.Activated;
            // Always enabled, so the user can switch the port on or off in this dialog.
            dlg.Data.ActivatedEnabled = true;
            dlg.Data.Description = ExtSerPortTarget.Description;

            // Dialog anzeigen
            if (dlg.ShowDialog() == true)
            {
                // Übernahme der Dialogdaten:

                // Com-Port
                if (dlg.Data.ComPort == "")
                {
                    MessageBox.Show("Ungültiger Com Port!",
                        App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // Verbindung beenden, ungültigen Port vermeiden
                ExtSerPortTarget.StopCom();

                ExtSerPortTarget.SerPort = dlg.Data.ComPort;

                // Activated Property ist hier redundant zu StartCom bzw StopCom
                // wird aber nur in der AppData und damit bei der App.Close()
                // übernommen
                if (dlg.Data.Activated)
                {
                    // A failed start is only reported; SerPort keeps the new value.
                    if (!ExtSerPortTarget.StartCom())
                    {
                        // Fehlermeldung anzeigen
						MessageBox.Show(ExtSerPortTarget.TargetName + "\r\n" + ExtSerPortTarget.ErrorMsg,
                               App.Resx.GetString("appName"), 
							   MessageBoxButton.OK, 
							   MessageBoxImage.Hand);                    
                    }
                }

            }
        }
        #endregion

        #region Private Felder

        private CommandBinding _extSerPortCmdBinding;

        #endregion
    }
}
