/*
 * Builds one WPF CommandBinding per SX display editing command, each pairing an Executed handler
 * with a CanExecute handler, and AddCommandBindings attaches them to a UI element so routed
 * commands reaching it run here. All handlers work through the SXEditDisplay property, which the
 * owner must set. Every CanExecute handler reports false while it or its SXEdit is null, and some
 * also turn commands off for certain display modes or when the color mode is not multi-color.
 * Executed handlers insert or toggle formatting codes in the editor, through SX502EditHelper or
 * SXEdit methods. The bargraph command first asks for a four-digit value in a modal dialog.
 */
using System;
using System.Text;
using System.Windows.Input;
using DispManager.Displays.Interfaces;
using System.Windows;
using System.Windows.Controls;
using DispManager.Dialogs;
using System.Resources;
using DispManager.Commands;
using DispManager.Components.Storage;
using Pelmeto.SXEditor;
using Pelmeto.SXDisplay;

namespace DispManager.CmdHandler.Display
{
    public class SXEditCmdHandler
    {
        /// <summary>
        /// Shared by all instances and loaded once by the static constructor; only the bargraph
        /// dialog path reads strings from it.
        /// </summary>
        static ResourceManager _res;

        static SXEditCmdHandler()
        {
            // The base name plus the App assembly locate the localized string tables; GetString
            // later picks the entry for the current UI culture.
            _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.SXEditCmdHandlerRes", typeof(App).Assembly);
        }

        /// <summary>
        /// Each binding is created once here and kept for the handler's lifetime, so
        /// AddCommandBindings always attaches these same instances; the routed commands themselves
        /// come from SXDisplayCommands.
        /// </summary>
        public SXEditCmdHandler()
        {
            _acala7FontCmdBinding = new CommandBinding(SXDisplayCommands.Acala7FontCmd, HandleAcala7FontExecuted, HandleAcala7FontCanExecute);
            _acala7ExFontCmdBinding = new CommandBinding(SXDisplayCommands.Acala7ExFontCmd, HandleAcala7ExFontExecuted, HandleAcala7ExFontCanExecute);
            _acala14CFontCmdBinding = new CommandBinding(SXDisplayCommands.Acala14CFontCmd, HandleAcala14CFontExecuted, HandleAcala14CFontCanExecute);
            _acala14ExFontCmdBinding = new CommandBinding(SXDisplayCommands.Acala14ExFontCmd, HandleAcala14ExFontExecuted, HandleAcala14ExFontCanExecute);
            _user1FontCmdBinding = new CommandBinding(SXDisplayCommands.User1FontCmd, HandleUser1FontExecuted, HandleUser1FontCanExecute);
            _user2FontCmdBinding = new CommandBinding(SXDisplayCommands.User2FontCmd, HandleUser2FontExecuted, HandleUser2FontCanExecute);
            _colorRedCmdBinding = new CommandBinding(SXDisplayCommands.ColorRedCmd, HandleColorRedExecuted, HandleColorRedCanExecute);
            _colorGreenCmdBinding = new CommandBinding(SXDisplayCommands.ColorGreenCmd, HandleColorGreenExecuted, HandleColorGreenCanExecute);
            _colorYellowCmdBinding = new CommandBinding(SXDisplayCommands.ColorYellowCmd, HandleColorYellowExecuted, HandleColorYellowCanExecute);
            _flashCmdBinding = new CommandBinding(SXDisplayCommands.FlashCmd, HandleFlashExecuted, HandleFlashCanExecute);
            _scrollCmdBinding = new CommandBinding(SXDisplayCommands.ScrollCmd, HandleScrollExecuted, HandleScrollCanExecute);
            _delFormatCmdBinding = new CommandBinding(SXDisplayCommands.DelFormatCmd, HandleDelFormatExecuted, HandleDelFormatCanExecute);
            _sxMacroCmdBinding = new CommandBinding(SXDisplayCommands.SXMacroCmd, HandleSXMacroExecuted, HandleSXMacroCanExecute);
            _bargraphCmdBinding = new CommandBinding(SXDisplayCommands.BargraphCmd, HandleBargraphExecuted, HandleBargraphCanExecute);
            _autoPageCmdBinding = new CommandBinding(SXDisplayCommands.AutoPageCmd, HandleAutoPageExecuted, HandleAutoPageCanExecute);
        }

        /// <summary>
        /// Every CanExecute handler tests this and its SXEdit for null first, while the Executed
        /// handlers use both directly with no check of their own.
        /// </summary>
        public ISXEditDisplay SXEditDisplay { get; set; }

        /// <summary>
        /// Each binding field below is assigned only in the constructor and read through a
        /// getter-only property.
        /// </summary>
        private CommandBinding _acala7FontCmdBinding;
        public CommandBinding Acala7FontCmdBinding
        {
            get { return _acala7FontCmdBinding; }
        }

        private CommandBinding _acala7ExFontCmdBinding;
        public CommandBinding Acala7ExFontCmdBinding
        {
            get { return _acala7ExFontCmdBinding; }
        }

        private CommandBinding _acala14CFontCmdBinding;
        public CommandBinding Acala14CFontCmdBinding
        {
            get { return _acala14CFontCmdBinding; }
        }

        private CommandBinding _acala14ExFontCmdBinding;
        public CommandBinding Acala14ExFontCmdBinding
        {
            get { return _acala14ExFontCmdBinding; }
        }

       private CommandBinding _user1FontCmdBinding;
        public CommandBinding User1FontCmdBinding
        {
            get { return _user1FontCmdBinding; }
        }

        private CommandBinding _user2FontCmdBinding;
        public CommandBinding User2FontCmdBinding
        {
            get { return _user2FontCmdBinding; }
        }

        private CommandBinding _colorRedCmdBinding;
        public CommandBinding ColorRedCmdBinding
        {
            get { return _colorRedCmdBinding; }
        }

        private CommandBinding _colorGreenCmdBinding;
        public CommandBinding ColorGreenCmdBinding
        {
            get { return _colorGreenCmdBinding; }
        }

        private CommandBinding _colorYellowCmdBinding;
        public CommandBinding ColorYellowCmdBinding
        {
            get { return _colorYellowCmdBinding; }
        }

        private CommandBinding _flashCmdBinding;
        public CommandBinding FlashCmdBinding
        {
            get { return _flashCmdBinding; }
        }

        private CommandBinding _scrollCmdBinding;
        public CommandBinding ScrollCmdBinding
        {
            get { return _scrollCmdBinding; }
        }

        private CommandBinding _delFormatCmdBinding;
        public CommandBinding DelFormatCmdBinding
        {
            get { return _delFormatCmdBinding; }
        }


        private CommandBinding _sxMacroCmdBinding;

        public CommandBinding SXMacroCmdBinding
        {
            get { return _sxMacroCmdBinding; }
        }

        private CommandBinding _bargraphCmdBinding;

        public CommandBinding BargraphCmdBinding
        {
            get { return _bargraphCmdBinding; }
        }

        private CommandBinding _autoPageCmdBinding;

        public CommandBinding AutoPageCmdBinding
        {
            get { return _autoPageCmdBinding; }
        }

        /// <summary>
        /// Adds all fifteen bindings to the element's CommandBindings, so commands routed through
        /// that element or its children reach these handlers; a null element throws before anything
        /// is added.
        /// </summary>
        public void AddCommandBindings(UIElement cmdBindingElement)
        {
            if (cmdBindingElement == null) { throw new ArgumentNullException("cmdBindingElement"); }
            cmdBindingElement.CommandBindings.Add(Acala7FontCmdBinding);
            cmdBindingElement.CommandBindings.Add(Acala7ExFontCmdBinding);
            cmdBindingElement.CommandBindings.Add(Acala14ExFontCmdBinding);
            cmdBindingElement.CommandBindings.Add(Acala14CFontCmdBinding);
            cmdBindingElement.CommandBindings.Add(User1FontCmdBinding);
            cmdBindingElement.CommandBindings.Add(User2FontCmdBinding);
            cmdBindingElement.CommandBindings.Add(ColorRedCmdBinding);
            cmdBindingElement.CommandBindings.Add(ColorGreenCmdBinding);
            cmdBindingElement.CommandBindings.Add(ColorYellowCmdBinding);
            cmdBindingElement.CommandBindings.Add(FlashCmdBinding);
            cmdBindingElement.CommandBindings.Add(ScrollCmdBinding);
            cmdBindingElement.CommandBindings.Add(DelFormatCmdBinding);
            cmdBindingElement.CommandBindings.Add(SXMacroCmdBinding);
            cmdBindingElement.CommandBindings.Add(BargraphCmdBinding);
            cmdBindingElement.CommandBindings.Add(AutoPageCmdBinding);
        }

        /// <summary>
        /// Enabled whenever an editor is present, whatever the display mode; User1, Flash,
        /// DelFormat and AutoPage use the same test alone.
        /// </summary>
        public void HandleAcala7FontCanExecute (object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
        }

        public void HandleAcala7FontExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The font commands differ only in the code string, $M1 through $M6, handed to
            // SX502EditHelper.EditFont together with the editor.
            SX502EditHelper.EditFont(SXEditDisplay.SXEdit, "$M1");
        }
        /// <summary>
        /// The base check runs first, so SXDispMode is read only once SXEditDisplay is known to be
        /// non-null; CommonSXUSmallLC then turns the command off.
        /// </summary>
        public void HandleAcala7ExFontCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
            if (e.CanExecute)
            {
                // Scroll, SXMacro and Bargraph disable themselves for this same single mode.
                if (SXEditDisplay.SXDispMode == SXDispMode.CommonSXUSmallLC) { e.CanExecute = false; }
            }

        }

        public void HandleAcala7ExFontExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SX502EditHelper.EditFont(SXEditDisplay.SXEdit, "$M2");
        }

        /// <summary>
        /// Turned off in three modes: CommonSXUSmallLC, CommonSippDisplay and CommonSCLDisplay;
        /// Acala14Ex and User2 use the identical set.
        /// </summary>
        public void HandleAcala14CFontCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
            if (e.CanExecute)
            {
                if (SXEditDisplay.SXDispMode == SXDispMode.CommonSXUSmallLC
                || SXEditDisplay.SXDispMode == SXDispMode.CommonSippDisplay
                || SXEditDisplay.SXDispMode == SXDispMode.CommonSCLDisplay)
                    { e.CanExecute = false; }
            }

        }

        public void HandleAcala14CFontExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SX502EditHelper.EditFont(SXEditDisplay.SXEdit, "$M3");
        }


        public void HandleAcala14ExFontCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
            if (e.CanExecute)
            {
                if (SXEditDisplay.SXDispMode == SXDispMode.CommonSXUSmallLC
                    || SXEditDisplay.SXDispMode == SXDispMode.CommonSippDisplay
                || SXEditDisplay.SXDispMode == SXDispMode.CommonSCLDisplay)
                { e.CanExecute = false; }
            }
        }

        public void HandleAcala14ExFontExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SX502EditHelper.EditFont(SXEditDisplay.SXEdit, "$M4");
        }

        public void HandleUser1FontCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
        }

        public void HandleUser1FontExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SX502EditHelper.EditFont(SXEditDisplay.SXEdit, "$M5");
        }

        public void HandleUser2FontCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
            if (e.CanExecute)
            {
                if (SXEditDisplay.SXDispMode == SXDispMode.CommonSXUSmallLC
                    || SXEditDisplay.SXDispMode == SXDispMode.CommonSippDisplay
                || SXEditDisplay.SXDispMode == SXDispMode.CommonSCLDisplay)
                { e.CanExecute = false; }
            }
        }

        public void HandleUser2FontExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SX502EditHelper.EditFont(SXEditDisplay.SXEdit, "$M6");
        }

        /// <summary>
        /// Enabled only when an editor is present and DispColorMode is MultiColor; with an editor
        /// in any other color mode the result is false. Green and Yellow follow the same rule.
        /// </summary>
        public void HandleColorRedCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
            if (e.CanExecute)
            {
                e.CanExecute = (SXEditDisplay.DispColorMode == DisplayColorMode.MultiColor);
            }
        }

        public void HandleColorRedExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Colors go through EditColor rather than EditFont, with the codes $A0, $A1 and $A2
            // for red, green and yellow.
            SX502EditHelper.EditColor(SXEditDisplay.SXEdit, "$A0");
        }

        public void HandleColorGreenCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
            if (e.CanExecute)
            {
                e.CanExecute = (SXEditDisplay.DispColorMode == DisplayColorMode.MultiColor);
            }
        }

        public void HandleColorGreenExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SX502EditHelper.EditColor(SXEditDisplay.SXEdit, "$A1");
        }

        public void HandleColorYellowCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
            if (e.CanExecute)
            {
                e.CanExecute = (SXEditDisplay.DispColorMode == DisplayColorMode.MultiColor);
            }
        }

        public void HandleColorYellowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SX502EditHelper.EditColor(SXEditDisplay.SXEdit, "$A2");
        }

        public void HandleFlashCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
        }

        public void HandleFlashExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Flash passes an on code and an off code as a pair to ToggleTextPair on the editor
            // itself, not to SX502EditHelper.
            SXEditDisplay.SXEdit.ToggleTextPair("$F1", "$F0");
        }

        public void HandleScrollCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
            if (e.CanExecute)
            {
                if (SXEditDisplay.SXDispMode == SXDispMode.CommonSXUSmallLC) {e.CanExecute = false;}
            }
        }

        public void HandleScrollExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Scroll toggles a single code, $Y, through ToggleLineText.
            SXEditDisplay.SXEdit.ToggleLineText("$Y");
        }

        public void HandleDelFormatCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
        }

        public void HandleDelFormatExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the editor is passed; ClearCmd receives no code string, unlike the font and
            // color helpers.
            SX502EditHelper.ClearCmd(SXEditDisplay.SXEdit);
        }

        public void HandleSXMacroCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
            if (e.CanExecute)
            {
                if (SXEditDisplay.SXDispMode == SXDispMode.CommonSXUSmallLC) { e.CanExecute = false; }
            }
        }

        public void HandleSXMacroExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a string; a null parameter fails the `is` test too, so both
            // null and non-string parameters throw ArgumentException.
            if (!(e.Parameter is string)) { throw new ArgumentException("CommandParameter"); }
            string param = (string)e.Parameter;
            // The macro text is inserted exactly as supplied, with the same true flag the bargraph
            // insert uses.
            SXEditDisplay.SXEdit.InsertText(param, true);
        }

        public void HandleBargraphCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
            if (e.CanExecute)
            {
                if (SXEditDisplay.SXDispMode == SXDispMode.CommonSXUSmallLC) { e.CanExecute = false; }
            }
        }

        /// <summary>
        /// A new modal dialog is built on each call, so no state carries over between bargraph
        /// inserts.
        /// </summary>
        public void HandleBargraphExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            QuestionDlg dlg = new QuestionDlg();

            // Setting the owner to the main window makes CenterOwner place the dialog over it, and
            // ShowDialog blocks until the dialog closes.
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ValidateBargraphArg is handed to the dialog as its input check, and the localized
            // title and prompt come from the shared resource manager.
            dlg.ValidateInput = ValidateBargraphArg;
            dlg.Title = _res.GetString("dlg_TitleBargraph");
            dlg.topText.Content = _res.GetString("msgColumnNb");
            dlg.bottomText.Content = "";
            bool? result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool; only true inserts, while false or null leave the
            // editor untouched.
            if (result == true)
            {
                // The inserted text is "$G" followed by the entered value, so an entry of "0012"
                // inserts "$G0012"; the text is read from tbValue and not checked again here.
                SXEditDisplay.SXEdit.InsertText("$G" + dlg.tbValue.Text, true); 
            }
        }

        /// <summary>
        /// Accepts exactly four characters that Int32.TryParse can read. For example, "0042"
        /// passes, "42" fails the length test and "12ab" fails parsing; because TryParse allows a
        /// leading sign and surrounding whitespace, "-123" and " 123" also pass.
        /// </summary>
        ValidationResult ValidateBargraphArg(string value)
        {
            int i;
            if (value.Length != 4 || !Int32.TryParse(value, out i))
            {
                // The failure carries the localized msg4DigitNb text; the success case returns the
                // shared ValidResult instance.
                return new ValidationResult(false, _res.GetString("msg4DigitNb")); ;
            }
            return ValidationResult.ValidResult;
        }

        /// <summary>
        /// These two handlers are private, unlike the others, yet still run because the binding
        /// holds delegates to them.
        /// </summary>
        void HandleAutoPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SXEditDisplay != null && SXEditDisplay.SXEdit != null);
        }

        void HandleAutoPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Auto paging is toggled on the display object rather than inserted as a code into
            // SXEdit, so it changes display state instead of the text.
            SXEditDisplay.ToggleAutoPaging();
        }
    }
}
