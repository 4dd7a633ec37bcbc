/*
 * Holds an on/off flag for the view and a command that flips it. Change notification is raised
 * only when the value actually changes.
 */
using System.Windows.Input;

namespace DispManager.ViewModel {
    public class LedFieldVM : ViewModelBase {
        bool _on = false;
        public bool On {
            get { return _on; }
            set {
                if(value != _on) {
                    _on = value;
                    RaisePropertyChanged("On");
                }
            }
        }
        
        ICommand _switchCmd;
        public ICommand SwitchCmd {
            get {
                if(_switchCmd == null) {
                    // The command is built on first read and reused afterwards. Its can-execute
                    // callback always returns true.
                    _switchCmd = new RelayCommand(() => {
                        On = ! On;
                    }, () => {
                        return true;
                    });
                }
                return _switchCmd;
            }
        }
    }
}
