/*
 * Keeps one boolean per UI language so the view can show the current choice, and routes the
 * SwitchLanguage command to a handler. The constructor loads the saved language from user settings
 * and sets the flags. The owning view must call AddCommandBindings before the command can reach
 * the handler. On execute, the parameter is lower-cased, parsed to UILang, saved to settings and
 * reflected in the flags. A message box appears when the choice differs from the language loaded
 * at construction.
 */
namespace DispManager.ViewModel {
    using System.Resources;              
    using System.Windows;
    using System.Windows.Input;
    using DispManager.Commands;
    using DispManager.Components.Storage;
    using System;
    using System.ComponentModel;

    public class UILanguageVM : ViewModelBase {
        bool _langEn;
        bool _langDe;
        bool _langFr;
        bool _langIt;
        CommandBinding _switchLangCmdBinding;
        /// <summary>
        /// Set only in the constructor. The switch handler compares against it to decide whether to
        /// show the reminder.
        /// </summary>
        UILang _curLang;
        
      #region Resources

        // need to pick up main window resources.
        static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.MainWindowRes", typeof(App).Assembly);
       #endregion
       #region Construction
       public UILanguageVM() {

           // Built once here; it reaches no element until AddCommandBindings attaches it.
           // Can-execute always allows the command.
           _switchLangCmdBinding = new CommandBinding(DispManagerCommands.SwitchLanguage,
                                                      HandleSwitchLanguageExecuted, HandleSwitchLanguageCanExecute);

           this.PropertyChanged += new PropertyChangedEventHandler(HandlePropertyChanged);
           MyUserSettings userSettings = new MyUserSettings();
           _curLang = userSettings.Language;
           SetLanguage(_curLang);
        }
       #endregion
       #region Public
       public void AddCommandBindings(UIElement cmdBindingElement) {
            if(cmdBindingElement == null) { throw new ArgumentNullException("cmdBindingElement"); }
            cmdBindingElement.CommandBindings.Add(_switchLangCmdBinding);
        }
       #endregion
       #region Private
       public bool LangAuto {
            get { return _langAuto; }
            set {
                if(value != _langAuto) {
                    _langAuto = value;
                    RaisePropertyChanged("LangAuto");
                }
            }
        }
       bool _langAuto = true;
       public bool LangEn {
            get { return _langEn; }
            set {
                if(value != _langEn) {
                    _langEn = value;
                    RaisePropertyChanged("LangEn");
                }
            }
        }

        public bool LangDe {
            get { return _langDe; }
            set {
                if(value != _langDe) {
                    _langDe = value;
                    RaisePropertyChanged("LangDe");
                }
            }
        }

        public bool LangFr {
            get { return _langFr; }
            set {
                if(value != _langFr) {
                    _langFr = value;
                    RaisePropertyChanged("LangFr");
                }
            }
        }

        public bool LangIt {
            get { return _langIt; }
            set {
                if(value != _langIt) {
                    _langIt = value;
                    RaisePropertyChanged("LangIt");
                }
            }
        }

      private void HandleSwitchLanguageCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;           // always available.
        }

        private void HandleSwitchLanguageExecuted(object sender, ExecutedRoutedEventArgs e) {
			string arg = (string)e.Parameter;
			if(arg == null) { throw new ArgumentNullException("arg"); }
            // Lower-casing lets text such as "DE" parse to UILang.de, because Enum.Parse here is
            // case-sensitive. A name that is not in the enum makes Enum.Parse throw
            // ArgumentException.
            arg = arg.ToLower();
			UILang lang = (UILang)Enum.Parse(typeof(UILang), arg);
            // Enum.Parse also accepts numeric text such as "7", which gives a value with no name.
            // IsDefined catches that case, and the else branch throws.
            if(Enum.IsDefined(typeof(UILang), lang) == true) {
                MyUserSettings userSettings = new MyUserSettings();
                userSettings.Language = lang;
                userSettings.Save();
                SetLanguage(lang);
                // _curLang is never reassigned. Choosing the startup language again shows no
                // reminder, while every other choice shows it, even when repeated.
                if(lang != _curLang) {
                    // display reminder to change language.
                     MessageBox.Show(_res.GetString("msgChangeLanguage"), App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            } else {
                throw new ArgumentException("arg is not a valid UILang value.");
            }
		}

       #endregion
       #region Event Handling
       /// <summary>
       /// Subscribed in the constructor, but the body is empty, so property changes trigger nothing
       /// more here.
       /// </summary>
       private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) {
        }
       #endregion
       #region Helpers

       /// <summary>
       /// Each case sets its own flag true and the other four false, so exactly one flag is
       /// selected. The setters' equality checks mean only the flags that actually change raise
       /// notifications.
       /// </summary>
       private void SetLanguage(UILang lang) {
            switch(lang) {
                case UILang.auto:
                    LangAuto = true;
                    LangDe = false;
                    LangEn = false;
                    LangFr = false;
                    LangIt = false;
                    break;
                case UILang.en:
                    LangEn = true;
                    LangAuto = false;
                    LangDe = false;
                    LangFr = false;
                    LangIt = false;
                    break;
                case UILang.de:
                    LangDe = true;
                    LangAuto = false;
                    LangEn = false;
                    LangFr = false;
                    LangIt = false;
                    break;
                case UILang.fr:
                    LangFr = true;
                    LangAuto = false;
                    LangDe = false;
                    LangEn = false;
                    LangIt = false;
                    break;
                case UILang.it:
                    LangIt = true;
                    LangAuto = false;
                    LangDe = false;
                    LangEn = false;
                    LangFr = false;
                    break;
                default:
                    throw new NotImplementedException("lang");
            }
        }
       #endregion
    }
}
