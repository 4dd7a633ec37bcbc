/*
 * Wires the fix-text routed commands to a fix-text display and its text list. The constructor
 * builds one CommandBinding per command, and AddCommandBindings attaches them all to a UI element
 * so that commands raised inside it reach the handlers here. Each CanExecute handler enables its
 * command only when FixTextDisplay is set and, for all but the mode toggle, fix-text mode is on
 * and the list's count or current index allows the step. The Execute handlers then call the
 * display's TextListManager, first asking for confirmation or a text number where needed. Add,
 * Move and Swap share one dialog check, ValidateTextNb, whose upper bound each of them stores in
 * _maxTextNb just before its dialog opens.
 */
using System;
using System.Linq;
using System.Text;
using System.Resources;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

using DispManager.Displays.Interfaces;
using DispManager.Commands;
using DispManager.Dialogs;

namespace DispManager.CmdHandler.Display
{
    class FixTextCmdHandler
    {
        #region private data members
        /// <summary>
        /// Bindings are created once in the constructor and kept in fields so AddCommandBindings
        /// can attach the same instances; each pairs a command with its Executed and CanExecute
        /// handlers.
        /// </summary>
        private CommandBinding _toggleFixTextModeCmdBimding;

        private CommandBinding _deleteCmdBinding;

        private CommandBinding _addCmdBinding;

        private CommandBinding _moveCmdBinding;

        private CommandBinding _swapCmdBinding;

        private CommandBinding _nextCmdBinding;

        private CommandBinding _previousCmdBinding;

        private CommandBinding _firstCmdBinding;
        
        private CommandBinding _lastCmdBinding;

        private CommandBinding _callFixTextCmdBinding;

        /// <summary>
        /// Localized message and dialog texts for this handler, loaded from the application's
        /// assembly; being static, one manager serves every instance.
        /// </summary>
        private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.FixTextCmdHandlerRes", System.Reflection.Assembly.GetAssembly(typeof(App)));

        /// <summary>
        /// Lower bound accepted by ValidateTextNb; nothing in this class assigns it, so it stays
        /// zero and text numbers start at 0.
        /// </summary>
        private int _minTextNb;
        /// <summary>
        /// Upper bound accepted by ValidateTextNb, set by the Add, Move and Swap handlers right
        /// before their dialog opens, so it matches the command whose dialog is showing.
        /// </summary>
        private int _maxTextNb;
        #endregion
        #region public properties
        /// <summary>
        /// Display the commands act on; while it is null, every command bound here is disabled.
        /// </summary>
        public ISXFixTextDisplay FixTextDisplay { get; set; }

        /// <summary>
        /// Communication document; only CallFixText depends on it, and it must be set and
        /// connected.
        /// </summary>
        public IComDocument ComDocument { get; set; }
        #endregion

        #region constructors
        public FixTextCmdHandler()
        {
            _toggleFixTextModeCmdBimding = new CommandBinding(
                FixTextCommands.ToggleFixTextMode,
                this.HandleToggleFixTextModeExecuted,
                this.HandleToggleFixTextModeCanExecute);

            _deleteCmdBinding = new CommandBinding(
                FixTextCommands.Delete,
                this.HandleDeleteExecuted,
                this.HandleDeleteCanExecute);

            _addCmdBinding = new CommandBinding(
                FixTextCommands.Add,
                this.HandleAddExecuted,
                this.HandleAddCanExecute);

            _moveCmdBinding = new CommandBinding(
                FixTextCommands.Move,
                this.HandleMoveExecuted,
                this.HandleMoveCanExecute);

            _swapCmdBinding = new CommandBinding(
                FixTextCommands.Swap,
                this.HandleSwapExecuted,
                this.HandleSwapCanExecute);

            _nextCmdBinding = new CommandBinding(
                FixTextCommands.Next,
                this.HandleNextExecuted,
                this.HandleNextCanExecute);

            _previousCmdBinding = new CommandBinding(
                FixTextCommands.Previous,
                this.HandlePreviousExecuted,
                this.HandlePreviousCanExecute);

            _firstCmdBinding = new CommandBinding(
                FixTextCommands.First,
                this.HandleFirstExecuted,
                this.HandleFirstCanExecute);

            _lastCmdBinding = new CommandBinding(
                FixTextCommands.Last,
                this.HandleLastExecuted,
                this.HandleLastCanExecute);

            _callFixTextCmdBinding = new CommandBinding(
                CommunicationCommands.CallFixText,
                this.HandleCallFixTextExecuted,
                this.HandleCallFixTextCanExecute);
        }
        #endregion
        #region public methods

        /// <summary>
        /// Attaches all ten bindings to the element; a null element throws before any binding is
        /// added.
        /// </summary>
        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null)
            {
                throw new ArgumentNullException("cmdBindingElement");
            }
            cmdBindingElement.CommandBindings.Add(_toggleFixTextModeCmdBimding);
            cmdBindingElement.CommandBindings.Add(_deleteCmdBinding);
            cmdBindingElement.CommandBindings.Add(_addCmdBinding);
            cmdBindingElement.CommandBindings.Add(_moveCmdBinding);
            cmdBindingElement.CommandBindings.Add(_swapCmdBinding);
            cmdBindingElement.CommandBindings.Add(_nextCmdBinding);
            cmdBindingElement.CommandBindings.Add(_previousCmdBinding);
            cmdBindingElement.CommandBindings.Add(_firstCmdBinding);
            cmdBindingElement.CommandBindings.Add(_lastCmdBinding);
            cmdBindingElement.CommandBindings.Add(_callFixTextCmdBinding);
        }
        #endregion

        #region private methods
        #region event handling
        private void HandleToggleFixTextModeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Toggling needs only a display, so it is the one fix-text command here that is
            // available while fix-text mode is off.
            e.CanExecute = FixTextDisplay != null;
        }

        private void HandleToggleFixTextModeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // FixTextDisplay is used without a null check; the CanExecute guard above is what
            // requires a display.
            FixTextDisplay.ToggleFixTextMode();
        }

        private void HandleDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Deleting requires more than one text, so this command cannot empty the list; with a
            // single text it is disabled.
            e.CanExecute = FixTextDisplay != null && FixTextDisplay.FixTextModeEnabled 
                && FixTextDisplay.TextListManager.TextCount > 1;
        }

        private void HandleDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Asks a Yes/No question titled with the application name; only Yes deletes the
            // current text, and No leaves the list unchanged.
            MessageBoxResult result = MessageBox.Show(_res.GetString("msgDelText"), App.Resx.GetString("appName"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                FixTextDisplay.TextListManager.DeleteCurText();
            }
        }

        private void HandleAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding needs only fix-text mode, with no count condition, so it stays available even
            // when the list has no texts.
            e.CanExecute = FixTextDisplay != null && FixTextDisplay.FixTextModeEnabled;
        }

        private void HandleAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            QuestionDlg dlg = new QuestionDlg();
            dlg.Owner = App.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The dialog is given ValidateTextNb to check the typed number, and that check reads
            // _maxTextNb, so the bound must be set before ShowDialog.
            dlg.ValidateInput = ValidateTextNb;
            // For adding, the bound is the current count, which also allows the position after the
            // last text: with 5 texts, 0 through 5 are accepted.
            _maxTextNb = FixTextDisplay.TextListManager.TextCount;
            dlg.Title = _res.GetString("dlg_TitleAdd");
            dlg.topText.Content = _res.GetString("msgTextNb");
            dlg.bottomText.Content = "";
            bool? result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true proceeds, while false or
            // null leaves the list as it was.
            if (result != null && (bool)result)
            {
                // The text checked by ValidateTextNb is parsed here and passed as the position for
                // the new text.
                FixTextDisplay.TextListManager.AddText(Int32.Parse(dlg.tbValue.Text));
            }
        }

        private void HandleMoveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Moving needs at least two texts, since with one there is no other position to move
            // to.
            e.CanExecute = FixTextDisplay != null && FixTextDisplay.FixTextModeEnabled && FixTextDisplay.TextListManager.TextCount > 1;
        }

        private void HandleMoveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            QuestionDlg dlg = new QuestionDlg();
            dlg.Owner = App.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ValidateInput = ValidateTextNb;
            // Move targets an existing position, so the bound is count minus one: with 5 texts, 0
            // through 4 are accepted.
            _maxTextNb = FixTextDisplay.TextListManager.TextCount - 1;
            dlg.Title = _res.GetString("dlg_TitleMove");
            dlg.topText.Content = _res.GetString("msgTextNb");
            dlg.bottomText.Content = "";
            bool? result = dlg.ShowDialog();
            if (result != null && (bool)result)
            {
                FixTextDisplay.TextListManager.MoveText(Int32.Parse(dlg.tbValue.Text));
            }
        }

        private void HandleSwapCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Swap likewise needs two texts, so that there is a partner to swap with.
            e.CanExecute = FixTextDisplay != null && FixTextDisplay.FixTextModeEnabled && FixTextDisplay.TextListManager.TextCount > 1;
        }

        private void HandleSwapExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            QuestionDlg dlg = new QuestionDlg();
            dlg.Owner = App.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ValidateInput = ValidateTextNb;
            // Same bound as Move, count minus one, so only existing indexes are accepted.
            _maxTextNb = FixTextDisplay.TextListManager.TextCount - 1;
            dlg.Title = _res.GetString("dlg_TitleSwap");
            dlg.topText.Content = _res.GetString("msgTextNb");
            dlg.bottomText.Content = "";
            bool? result = dlg.ShowDialog();
            if (result != null && (bool)result)
            {
                FixTextDisplay.TextListManager.SwapText(Int32.Parse(dlg.tbValue.Text));
            }
        }

        private void HandleNextCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Next stays enabled at the last text, because the Execute handler uses that case to
            // offer appending a new text.
            e.CanExecute = FixTextDisplay != null && FixTextDisplay.FixTextModeEnabled;
        }

        private void HandleNextExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A false result from Next is treated as the end of the list, and the user is then
            // asked whether to add a text.
            if (!FixTextDisplay.TextListManager.Next())
            {
                MessageBoxResult result = MessageBox.Show(_res.GetString("msgEndOfText"), App.Resx.GetString("appName"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // TextCount is the same top value the Add dialog accepts, so the new text goes
                    // to the end position, e.g. 3 for a list of three.
                    FixTextDisplay.TextListManager.AddText(FixTextDisplay.TextListManager.TextCount);
                }
            }
        }

        private void HandlePreviousCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Previous and First are disabled at index 0, where no text comes before the current
            // one.
            e.CanExecute = FixTextDisplay != null && FixTextDisplay.FixTextModeEnabled && FixTextDisplay.TextListManager.CurTextIndex > 0;
        }

        private void HandlePreviousExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FixTextDisplay.TextListManager.Previous();
        }

        private void HandleFirstCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FixTextDisplay != null && FixTextDisplay.FixTextModeEnabled && FixTextDisplay.TextListManager.CurTextIndex > 0;
        }

        private void HandleFirstExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FixTextDisplay.TextListManager.First();
        }
        private void HandleLastCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Last is disabled once the current index equals count minus one: with 3 texts, index
            // 2 disables it.
            e.CanExecute = FixTextDisplay != null && FixTextDisplay.FixTextModeEnabled && FixTextDisplay.TextListManager.CurTextIndex < (FixTextDisplay.TextListManager.TextCount -1);
        }

        private void HandleLastExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FixTextDisplay.TextListManager.Last();
        }

        private void HandleCallFixTextCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The null checks come before Connected and FixTextModeEnabled, so the &&
            // short-circuit stops before a missing object is dereferenced; an index of -1, meaning
            // no selected text, also disables the call.
            e.CanExecute = ComDocument != null 
                && FixTextDisplay != null
                && this.ComDocument.Connected
                && FixTextDisplay.FixTextModeEnabled
                && FixTextDisplay.TextListManager.CurTextIndex >= 0;
        }

        private void HandleCallFixTextExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FixTextDisplay.CallFixText();
        }
        #endregion 
        /// <summary>
        /// Accepts only an integer string from _minTextNb to _maxTextNb inclusive. Anything else
        /// gets a failed ValidationResult whose message is the resource text formatted with both
        /// bounds. For example, with bounds 0 and 5, both "abc" and 6 fail.
        /// </summary>
        private ValidationResult ValidateTextNb(String value)
        {
            int val;
            if (!Int32.TryParse(value, out val) || val < _minTextNb || val > _maxTextNb)
            {
                string message = string.Format(_res.GetString("msgValidateNb"), _minTextNb, _maxTextNb);
                return new ValidationResult(false, message);
            }
            return ValidationResult.ValidResult;
        }
        #endregion
    }
}
