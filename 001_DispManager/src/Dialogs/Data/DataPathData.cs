/*
 * Holds a data folder path and a log folder path for a dialog, and raises change notifications
 * when either changes. One command per path opens a folder picker that starts at the current value
 * and writes the chosen folder back through the property setter, so bindings see the update.
 */
using DispManager.ViewModel;
using System.Windows.Forms;
using System.Windows.Input;

namespace DispManager.Dialogs.Data
{
    public class DataPathData : DlgDataBase
    {
        string _dataPath;
        public string DataPath
        {
            get { return _dataPath; }
            set
            {
                // Skipping equal values avoids a notification, and any binding update it would
                // trigger, when the same path is set again.
                if (value != _dataPath)
                {
                    _dataPath = value;
                    RaisePropertyChanged("DataPath");
                }
            }
        }

        string _logPath;
        public string LogPath
        {
            get { return _logPath; }
            set
            {
                if (value != _logPath)
                {
                    _logPath = value;
                    RaisePropertyChanged("LogPath");
                }
            }
        }

        ICommand _browseDataPathCmd;
        public ICommand BrowseDataPathCmd
        {
            get
            {
                // Built on first access and cached, so every binding gets the same command
                // instance; its can-execute lambda always returns true.
                if (_browseDataPathCmd == null)
                {
                    _browseDataPathCmd = new RelayCommand(BrowseDataPath, () => { return true; });
                }

                return _browseDataPathCmd;
            }
        }

        ICommand _browseLogPathCmd;
        public ICommand BrowseLogPathCmd
        {
            get
            {
                if (_browseLogPathCmd == null)
                {
                    _browseLogPathCmd = new RelayCommand(BrowseLogPath, () => { return true; });
                }

                return _browseLogPathCmd;
            }
        }

        private void BrowseDataPath()
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = DataPath;
            // Only OK writes the selection back; cancelling leaves DataPath unchanged.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                DataPath = dlg.SelectedPath;
            }
        }

        private void BrowseLogPath()
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = LogPath;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                LogPath = dlg.SelectedPath;
            }
        } 
    }
}
