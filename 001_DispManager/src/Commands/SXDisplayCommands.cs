/*
 * Defines the WPF routed commands for fonts, colors and text formatting as one static catalog,
 * plus two commands that have no shortcut. The static constructor first opens the localized
 * resource table. It then builds every command from three parts: display text taken from that
 * table, a fixed name, and this class as owner. It also attaches the command's key gesture. Each
 * read-only property hands out the instance built there, so every binding and handler that uses a
 * command shares the same object and its gestures.
 */
using System.Windows.Input;

namespace DispManager.Commands
{
    /// <summary>
    /// Because the class is static, its constructor runs once before any property is first read, so
    /// no property can be read before its command exists.
    /// </summary>
    public static class SXDisplayCommands
    {
        //Font 
        private static RoutedUICommand _acala7FontCmd;    
        
        /// <summary>
        /// The font commands continue the Ctrl+Alt digit sequence that starts with 1 on
        /// _acala7FontCmd: 2 here, then 3, 4 and 5, and 6 for _user2FontCmd.
        /// </summary>
        private static RoutedUICommand _acala7ExFontCmd;
        private static RoutedUICommand _acala14CFontCmd;
        private static RoutedUICommand _acala14ExFontCmd;
        private static RoutedUICommand _user1FontCmd;
        private static RoutedUICommand _user2FontCmd;

        //Color
        private static RoutedUICommand _colorRedCmd;
        /// <summary>
        /// The color commands use Ctrl+Shift with digits 0 (red), 1 (green) and 2 (yellow). Shift
        /// keeps them apart from the Ctrl+Alt font digits, so Ctrl+Shift+1 and Ctrl+Alt+1 are
        /// different gestures.
        /// </summary>
        private static RoutedUICommand _colorGreenCmd;
        private static RoutedUICommand _colorYellowCmd;

        //Format
        private static RoutedUICommand _flashCmd;
        /// <summary>
        /// Flash and scroll are bound to Ctrl+Alt with the letters F and Y.
        /// </summary>
        private static RoutedUICommand _scrollCmd;

        /// <summary>
        /// Delete-format and auto-page are bound to Ctrl+Alt+D and Ctrl+Alt+A.
        /// </summary>
        private static RoutedUICommand _delFormatCmd;
        private static RoutedUICommand _autoPageCmd;

        /// <summary>
        /// Neither of these two gets a key gesture, so they run only from UI elements bound to
        /// them.
        /// </summary>
        private static RoutedUICommand _sxMacroCmd;
        private static RoutedUICommand _bargraphCmd;

        /// <summary>
        /// Shared lookup for the localized command texts. It must be assigned before any GetString
        /// call, which is why it is the constructor's first step.
        /// </summary>
        private static System.Resources.ResourceManager _res;

        static SXDisplayCommands()
        {
            // The base name and the assembly of App must match a compiled resource set. If
            // GetString cannot find one it throws, the static constructor fails, and every later
            // access to this class raises TypeInitializationException.
            SXDisplayCommands._res = new System.Resources.ResourceManager("DispManager.Resources.LanguageResources.Local.SXDisplayCommandsRes", typeof(App).Assembly);
            // The arguments are text, name and owner: the first is the shown, localized label, and
            // the second is an identifier that stays the same in every language.
            SXDisplayCommands._acala7FontCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("acala7Font_Text"), "Acala7Font", typeof(SXDisplayCommands));
            // Alt | Control combines both flags, so Ctrl and Alt must be held together with the
            // top-row 1 key (D1, not the numeric keypad).
            SXDisplayCommands._acala7FontCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.D1, ModifierKeys.Alt | ModifierKeys.Control));
            SXDisplayCommands._acala7ExFontCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("acala7ExFont_Text"), "Acala7ExFont", typeof(SXDisplayCommands));
            SXDisplayCommands._acala7ExFontCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.D2, ModifierKeys.Alt | ModifierKeys.Control));
            SXDisplayCommands._acala14CFontCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("acala14CFont_Text"), "Acala14CFont", typeof(SXDisplayCommands));
            SXDisplayCommands._acala14CFontCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.D3, ModifierKeys.Alt | ModifierKeys.Control));
            SXDisplayCommands._acala14ExFontCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("acala14ExFont_Text"), "Acala14ExFont", typeof(SXDisplayCommands));
            SXDisplayCommands._acala14ExFontCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.D4, ModifierKeys.Alt | ModifierKeys.Control));
            SXDisplayCommands._user1FontCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("user1Font_Text"), "User1Font", typeof(SXDisplayCommands));
            SXDisplayCommands._user1FontCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.D5, ModifierKeys.Alt | ModifierKeys.Control));
            SXDisplayCommands._user2FontCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("user2Font_Text"), "User2Font", typeof(SXDisplayCommands));
            SXDisplayCommands._user2FontCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.D6, ModifierKeys.Alt | ModifierKeys.Control));
            
            SXDisplayCommands._colorRedCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("colorRed_Text"), "Red", typeof(SXDisplayCommands));
            // D0 is the digit zero, which gives Ctrl+Shift+0 for red.
            SXDisplayCommands._colorRedCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.D0, ModifierKeys.Control | ModifierKeys.Shift));
            SXDisplayCommands._colorGreenCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("colorGreen_Text"), "Green", typeof(SXDisplayCommands));
            SXDisplayCommands._colorGreenCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.D1, ModifierKeys.Control | ModifierKeys.Shift));
            SXDisplayCommands._colorYellowCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("colorYellow_Text"), "Yellow", typeof(SXDisplayCommands));
            SXDisplayCommands._colorYellowCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.D2, ModifierKeys.Control | ModifierKeys.Shift));

            SXDisplayCommands._flashCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("flash_Text"), "Flash", typeof(SXDisplayCommands));
            SXDisplayCommands._flashCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.F, ModifierKeys.Alt | ModifierKeys.Control));
            SXDisplayCommands._scrollCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("scroll_Text"), "Scroll", typeof(SXDisplayCommands));
            SXDisplayCommands._scrollCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.Y, ModifierKeys.Alt | ModifierKeys.Control));
            SXDisplayCommands._delFormatCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("delFormat_Text"), "DeleteFormat", typeof(SXDisplayCommands));
            SXDisplayCommands._delFormatCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.D, ModifierKeys.Alt | ModifierKeys.Control));
            SXDisplayCommands._autoPageCmd = new RoutedUICommand(SXDisplayCommands._res.GetString("autoPage_Text"), "AutoPage", typeof(SXDisplayCommands));
            SXDisplayCommands._autoPageCmd.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.A, ModifierKeys.Alt | ModifierKeys.Control));
            // This line reads _res without the class prefix; inside the class both forms name the
            // same static field.
            SXDisplayCommands._sxMacroCmd = new RoutedUICommand(_res.GetString("sxMacro_Text"), "SXMacro", typeof(SXDisplayCommands));
            // The label is a literal rather than a resource string, so it stays the same whatever
            // the UI language.
            SXDisplayCommands._bargraphCmd = new RoutedUICommand("Bargraph", "Bargraph", typeof(SXDisplayCommands));
        }

        /// <summary>
        /// Getter-only, so callers can read the command and add to its gestures but cannot replace
        /// the instance that other bindings share.
        /// </summary>
        public static System.Windows.Input.RoutedUICommand Acala7FontCmd
        {
            get { return _acala7FontCmd; }
        }

        public static System.Windows.Input.RoutedUICommand Acala7ExFontCmd
        {
            get { return _acala7ExFontCmd; }
        }

        public static System.Windows.Input.RoutedUICommand Acala14CFontCmd
        {
            get { return _acala14CFontCmd; }
        }

        public static System.Windows.Input.RoutedUICommand Acala14ExFontCmd
        {
            get { return _acala14ExFontCmd; }
        }

        public static System.Windows.Input.RoutedUICommand User1FontCmd
        {
            get { return _user1FontCmd; }
        }

        public static System.Windows.Input.RoutedUICommand User2FontCmd
        {
            get { return _user2FontCmd; }
        }

        public static System.Windows.Input.RoutedUICommand ColorRedCmd
        {
            get { return _colorRedCmd; }
        }

        public static System.Windows.Input.RoutedUICommand ColorGreenCmd
        {
            get { return _colorGreenCmd; }
        }

        public static System.Windows.Input.RoutedUICommand ColorYellowCmd
        {
            get { return _colorYellowCmd; }
        }

        public static System.Windows.Input.RoutedUICommand FlashCmd
        {
            get { return _flashCmd; }
        }

        public static System.Windows.Input.RoutedUICommand ScrollCmd
        {
            get { return _scrollCmd; }
        }

        public static System.Windows.Input.RoutedUICommand DelFormatCmd
        {
            get { return _delFormatCmd; }
        }

        public static System.Windows.Input.RoutedUICommand AutoPageCmd
        {
            get { return _autoPageCmd; }
        }

        public static RoutedUICommand SXMacroCmd
        {
            get { return _sxMacroCmd; }
        }

        public static RoutedUICommand BargraphCmd { get { return _bargraphCmd; } }
    }
}
