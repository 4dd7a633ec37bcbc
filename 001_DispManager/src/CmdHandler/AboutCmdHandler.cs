/*
 * Wires the About, Help, XC help and Licenses commands to handlers and attaches them to a UI
 * element. The constructor builds the four bindings, and they only take effect once
 * AddCommandBindings has been called. Help opens a help file for the current UI language from the
 * executable's folder and falls back to the English file if that one is missing. XC help opens a
 * configured file, while About and Licenses show modal dialogs owned by the main window. The
 * file-name properties should be set before any of these commands runs.
 */
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;

using DispManager.Commands;
using DispManager.Components;
using DispManager.Components.Helper;
using DispManager.Dialogs;

namespace DispManager.CmdHandler
{
    class AboutCmdHandler
    {
        /// <summary>
        /// Each binding is created once in the constructor, so every element passed to
        /// AddCommandBindings receives the same instances.
        /// </summary>
        private CommandBinding _aboutCmdBinding;
        private CommandBinding _helpCmdBinding;
        private CommandBinding _helpXcCmdBinding;
        private CommandBinding _licensesCmdBinding;

        /// <summary>
        /// Tries to create an instance of AboutCmdHandler.
        /// </summary>
        public AboutCmdHandler() : base()
        {
            _aboutCmdBinding = new CommandBinding(DispManagerCommands.About, HandleAboutExecuted
                , HandleAboutCanExecute);
            _helpCmdBinding = new CommandBinding(DispManagerCommands.Help, HandleHelpExecuted
                , HandleHelpCanExecute);
            _helpXcCmdBinding = new CommandBinding(DispManagerCommands.HelpXC, HandleHelpXcExecuted
                , HandleHelpXcCanExecute);
            _licensesCmdBinding = new CommandBinding(DispManagerCommands.Licenses, HandleLicensesExecuted
                , HandleLicensesCanExecute);
        }

        /// <summary>
        /// Adds all CommandBindings of this CmdHandler to the CommandBindings collection of the given element.
        /// </summary>
        /// <param name="cmdBindingElement">The element to add the CmdBindings to.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="cmdBindingElement"/> is null</exception>
        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            // The null check runs before any Add, so invalid input leaves no binding partly
            // attached.
            if (cmdBindingElement == null)
            {
                throw new System.ArgumentNullException("cmdBindingElement");
            }

            cmdBindingElement.CommandBindings.Add(_aboutCmdBinding);
            cmdBindingElement.CommandBindings.Add(_helpCmdBinding);
            cmdBindingElement.CommandBindings.Add(_helpXcCmdBinding);
            cmdBindingElement.CommandBindings.Add(_licensesCmdBinding);
        }

        /// <summary>
        /// Gets or sets file name of Dispmanager help file.
        /// </summary>
        public string HelpFileName { get; set; }

        /// <summary>
        /// Gets or sets file name of XC help file.
        /// </summary>
        public string XCHelpFileName { get; set; }

        /// <summary>
        /// Gets or sets file name of manufacturer's licenses file.
        /// </summary>
        public string LicensesFileName { get; set; }

        #region Event handlers for About command
        private void HandleAboutCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // About is always executable, and the other three CanExecute handlers behave the same
            // way.
            e.CanExecute = true;
        }

        private void HandleAboutExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            InfoDlg dlg = new InfoDlg();
            // Setting the main window as owner is what lets CenterOwner centre the dialog over it,
            // and ShowDialog blocks until the dialog closes.
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
        }
        #endregion

        #region Event handlers for Help command
        private void HandleHelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        
        private void HandleHelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Get localised version of help file first
            string tmpFile = MyAssemblyInfo.ExecutionPath() + @"\" + GetLocalizedHelpFile();
            // Only the localized file is checked for existence, so the English path is chosen
            // whenever the localized one is absent.
            if (!File.Exists(tmpFile))
            {
                tmpFile = MyAssemblyInfo.ExecutionPath() + @"\" + GetDefaultHelpFile();
            }

            try
            {
                // A file that cannot be opened raises Win32Exception, which is reported to the
                // user instead of propagating out of the command.
                Process.Start(tmpFile);
            }
            catch (Win32Exception)
            {
                // The resource string is a format string that receives the full attempted path as
                // its single argument.
                string msg = string.Format(App.Resx.GetString("msgErrLoadFile"), tmpFile);
                MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }            
        }


        #endregion

        #region Event handlers for HelpXC command

        private void HandleHelpXcCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleHelpXcExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // XCHelpFileName is used unchanged, with no language suffix and no fallback.
            string tmpFile = MyAssemblyInfo.ExecutionPath() + @"\" + XCHelpFileName;

            try
            {
                Process.Start(tmpFile);
            }
            catch (Win32Exception)
            {
                string msg = string.Format(App.Resx.GetString("msgErrLoadFile"), tmpFile);
                MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }            
        }
        #endregion

        #region Event handlers for Licenses command

        private void HandleLicensesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HandleLicensesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LicenseDlg dlg = new LicenseDlg();
            // The dialog receives the file name before it is shown, so LicensesFileName must be
            // set before the command runs.
            dlg.LicensesFileName = LicensesFileName;
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
        }        
        #endregion

        /// <summary>
        /// Adds language description of displayed language (e.g. 'de' for 'German') to file name 
        /// </summary>
        /// <returns>Localised file name</returns>
        protected string GetLocalizedHelpFile()
        {
            // Example: with HelpFileName "Manual.pdf" and a German UI culture, root becomes
            // "Manual" and ext becomes ".pdf", which gives "Manual-de.pdf". Any directory part of
            // HelpFileName is dropped, so the caller prepends the execution path.
            string root = Path.GetFileNameWithoutExtension(HelpFileName);
            string ext = Path.GetExtension(HelpFileName);
            // The culture is read from the thread that runs the command handler.
            var ci = Thread.CurrentThread.CurrentUICulture;
            root = root + @"-" + ci.TwoLetterISOLanguageName + ext;

            return root;
        }

        /// <summary>
        /// Adds language description of default language (e.g. 'en' for 'English') to file name 
        /// </summary>
        /// <returns>Default file name</returns>
        protected string GetDefaultHelpFile()
        {
            string root = Path.GetFileNameWithoutExtension(HelpFileName);
            string ext = Path.GetExtension(HelpFileName);
            // Example: "Manual.pdf" becomes "Manual-en.pdf". This is the same construction as the
            // localized name, with the language fixed to "en".
            root = root + @"-en" + ext;

            return root;
        }
    }
}
