/*
 * Defines the application's routed UI commands as one shared set, created once in the static
 * constructor. Each command gets a display text from a language resource, a fixed name and
 * DispManagerCommands as its owner type. Read-only static properties give bindings and command
 * sources the same instance, and a CommandBinding responds to a command only when it is given that
 * instance. The texts are looked up using the UI culture that is current when the class is first
 * used, so changing the culture later does not change them.
 */
using System.Text;
using System.Windows.Input;
using System.Resources;


namespace DispManager.Commands {
  public static class DispManagerCommands {

    /// <summary>
    /// Each backing field is assigned exactly once, in the static constructor, and has no setter.
    /// </summary>
    private static RoutedUICommand _saveText;
    private static RoutedUICommand _saveTextAs;
    private static RoutedUICommand _loadText;
    private static RoutedUICommand _newText;
    private static RoutedUICommand _currentOnlineText;
    private static RoutedUICommand _newDisplay;
    private static RoutedUICommand _openDisplay;
    private static RoutedUICommand _registeredDisplays;
    private static RoutedUICommand _newGroup;
    private static RoutedUICommand _toggleFixTextTB;
    private static RoutedUICommand _toggleFormatTB;
    private static RoutedUICommand _toggleDefaultTB;
    private static RoutedUICommand _dispProperties;
    private static RoutedUICommand _userFonts;
    private static RoutedUICommand _textTimer;
    private static RoutedUICommand _brightnessTimer;
    private static RoutedUICommand _broadcastDisplays;
    private static RoutedUICommand _tcpSubDisplays;
    private static RoutedUICommand _about;
    private static RoutedUICommand _help;
    private static RoutedUICommand _helpXC;
    private static RoutedUICommand _exit;
    private static RoutedUICommand _licenses;
    private static RoutedUICommand _activateDocument;
    private static RoutedUICommand _untray;
    private static RoutedUICommand _myCommand;
    private static RoutedUICommand _scanDisplays;
    private static RoutedUICommand _wcfServiceProperties;
    private static RoutedUICommand _switchLanguage;
    private static RoutedUICommand _okCommand;
    private static RoutedUICommand _cancelCommand;

    /// <summary>
    /// The runtime runs this before the first use of any property. If it throws, for example
    /// because the resource set cannot be found, the class fails with a TypeInitializationException
    /// and all of the commands become unusable.
    /// </summary>
    static DispManagerCommands() {
      // The resource base name and the assembly of App together locate the command text table, and
      // the lookup falls back through parent cultures.
      ResourceManager res = new ResourceManager("DispManager.Resources.LanguageResources.Local.DispManagerCommandsRes", typeof(DispManager.App).Assembly);

      // The first argument is the localized text shown to the user. The second is a name that
      // stays the same in every language.
      _saveText = new RoutedUICommand(res.GetString("saveText_Text"), "SaveText", typeof(DispManagerCommands));
      _saveTextAs = new RoutedUICommand(res.GetString("saveTextAs_Text"), "SaveTextAs", typeof(DispManagerCommands));
      _loadText = new RoutedUICommand(res.GetString("loadText_Text"), "LoadText", typeof(DispManagerCommands));
      _newText = new RoutedUICommand(res.GetString("newText_Text"), "NewText", typeof(DispManagerCommands));
      _newDisplay = new RoutedUICommand(res.GetString("newDisplay_Text"), "NewDisplay", typeof(DispManagerCommands));
      _openDisplay = new RoutedUICommand(res.GetString("openDisplay_Text"), "OpenDisplay", typeof(DispManagerCommands));
      _registeredDisplays = new RoutedUICommand(res.GetString("registeredDisplays_Text"), "RegisteredDisplays", typeof(DispManagerCommands));
      _newGroup = new RoutedUICommand(res.GetString("newGroup_Text"), "NewGroup", typeof(DispManagerCommands));
      _toggleFixTextTB = new RoutedUICommand(res.GetString("toggleFixTextTB_Text"), "ToggleFixTextTB", typeof(DispManagerCommands));
      _toggleFormatTB = new RoutedUICommand(res.GetString("toggleFormatTB_Text"), "ToggleFormatTB", typeof(DispManagerCommands));
      _toggleDefaultTB = new RoutedUICommand(res.GetString("toggleDefaultTB_Text"), "ToggleDefaultTB", typeof(DispManagerCommands));
      _dispProperties = new RoutedUICommand(res.GetString("dispProperties_Text"), "DispProperties", typeof(DispManagerCommands));
      _userFonts = new RoutedUICommand(res.GetString("userFonts_Text"), "UserFonts", typeof(DispManagerCommands));
      _textTimer = new RoutedUICommand(res.GetString("textTimer_Text"), "TextTimer", typeof(DispManagerCommands));
      _brightnessTimer = new RoutedUICommand(res.GetString("brightnessTimer_Text"), "BrightnessTimer", typeof(DispManagerCommands));
      _broadcastDisplays = new RoutedUICommand(res.GetString("broadcastDisplays_Text"), "BroadcastDisplays", typeof(DispManagerCommands));
      _tcpSubDisplays = new RoutedUICommand(res.GetString("tcpSubDisplays_Text"), "TcpSubDisplays", typeof(DispManagerCommands));
      _about = new RoutedUICommand(res.GetString("about_Text"), "About", typeof(DispManagerCommands));
      _help = new RoutedUICommand(res.GetString("help_Text"), "Help", typeof(DispManagerCommands));
      _helpXC = new RoutedUICommand(res.GetString("helpXC_Text"), "HelpXC", typeof(DispManagerCommands));
      _exit = new RoutedUICommand(res.GetString("exit_Text"), "Exit", typeof(DispManagerCommands));
      _licenses = new RoutedUICommand(res.GetString("licenses_Text"), "Licenses", typeof(DispManagerCommands));
      _activateDocument = new RoutedUICommand(res.GetString("activateDocument_Text"), "ActivateDocument", typeof(DispManagerCommands));
      // This assignment is out of field order, which does no harm because each constructor call
      // here is independent of the others.
      _currentOnlineText = new RoutedUICommand(res.GetString("currentOnlineText_Text"), "CurrentOnlineText", typeof(DispManagerCommands));
      _untray = new RoutedUICommand(res.GetString("untray_Text"), "Untray", typeof(DispManagerCommands));
      // This text is a literal rather than a resource lookup, so it is the same in every language.
      _myCommand = new RoutedUICommand("My Command", "MyCommand", typeof(DispManagerCommands));
      _scanDisplays = new RoutedUICommand(res.GetString("scanDisplays_Text"), "ScanDisplays", typeof(DispManagerCommands));
      _wcfServiceProperties = new RoutedUICommand(res.GetString("wcfServiceProperties_Text"), "WcfServiceProperties", typeof(DispManagerCommands));
      _switchLanguage = new RoutedUICommand(res.GetString("switchLanguage_Text"), "SwitchLanguage", typeof(DispManagerCommands));
      // The resource key is ok_Text rather than okCommand_Text, so the key and the command name
      // are not built the same way.
      _okCommand = new RoutedUICommand(res.GetString("ok_Text"), "OkCommand", typeof(DispManagerCommands));
      _cancelCommand = new RoutedUICommand(res.GetString("cancel_Text"), "CancelCommand", typeof(DispManagerCommands));
    }


    /// <summary>
    /// Each getter returns the stored instance, so repeated calls give the same object and bindings
    /// made at different times all match.
    /// </summary>
    public static RoutedUICommand SaveText { get { return _saveText; } }
    public static RoutedUICommand SaveTextAs { get { return _saveTextAs; } }
    public static RoutedUICommand LoadText { get { return _loadText; } }
    public static RoutedUICommand NewText { get { return _newText; } }
    public static RoutedUICommand NewDisplay { get { return _newDisplay; } }
    public static RoutedUICommand OpenDisplay { get { return _openDisplay; } }
    public static RoutedUICommand NewGroup { get { return _newGroup; } }
    public static RoutedUICommand ToggleFixTextTB { get { return _toggleFixTextTB; } }
    public static RoutedUICommand ToggleFormatTB { get { return _toggleFormatTB; } }
    public static RoutedUICommand ToggleDefaultTB { get { return _toggleDefaultTB; } }
    /// <summary>
    /// RegisteredDisplayCmdHandler binds its dialog handler to this instance.
    /// </summary>
    public static RoutedUICommand RegisteredDisplays { get { return _registeredDisplays; } }
    public static RoutedUICommand DispProperties { get { return _dispProperties; } }
    public static RoutedUICommand UserFonts { get { return _userFonts; } }
    public static RoutedUICommand TextTimer { get { return _textTimer; } }
    public static RoutedUICommand BrightnessTimer { get { return _brightnessTimer; } }
    public static RoutedUICommand BroadcastDisplays { get { return _broadcastDisplays; } }
    public static RoutedUICommand TcpSubDisplays { get { return _tcpSubDisplays; } }
    public static RoutedUICommand About { get { return _about; } }
    public static RoutedUICommand Help { get { return _help; } }
    public static RoutedUICommand HelpXC { get { return _helpXC; } }
    public static RoutedUICommand Exit { get { return _exit; } }
    public static RoutedUICommand Licenses { get { return _licenses; } }
    public static RoutedUICommand ActivateDocument { get { return _activateDocument; } }
    public static RoutedUICommand CurrentOnlineText { get { return _currentOnlineText; } }
    public static RoutedUICommand Untray { get { return _untray; } }
    /// <summary>
    /// The only command whose text does not come from resources.
    /// </summary>
    public static RoutedUICommand MyCommand { get { return _myCommand; } }
    public static RoutedUICommand ScanDisplays { get { return _scanDisplays; } }
    public static RoutedUICommand WcfServiceProperties { get { return _wcfServiceProperties; } }
    /// <summary>
    /// This command's own text is fixed when the class is initialized, like every other command
    /// text here.
    /// </summary>
    public static RoutedUICommand SwitchLanguage { get { return _switchLanguage; } }
    public static RoutedUICommand OkCommand { get { return _okCommand; } }
    /// <summary>
    /// Like OkCommand, this is a custom routed command and is not tied to any built-in dialog
    /// behavior.
    /// </summary>
    public static RoutedUICommand CancelCommand { get { return _cancelCommand; } }
  }
}
