using System.Windows.Input;

namespace DispManager.ViewModel
{
    /// <summary>
    /// One entry of a menu built at run time (the window menu): its text, image, command and check
    /// mark. Command and IsChecked change while the menu is shown, so they notify.
    /// </summary>
    public class DynMenuItemVM : ViewModelBase
    {
        private ICommand _command;
        private bool _isChecked;

        public string Id { get; set; }
        public string Text { get; set; }
        public string UriImagePath { get; set; }
        public object CmdParameter { get; set; }
        public bool IsCheckable { get; set; }

        public ICommand Command
        {
            get { return _command; }
            set
            {
                if (value == _command)
                    return;
                _command = value;
                RaisePropertyChanged("Command");
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value == _isChecked)
                    return;
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
    }
}
