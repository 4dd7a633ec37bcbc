/*
 * Dialog data for a file path plus a repeating timer, exposed as change-notifying properties for
 * binding. Each notifying setter returns early when the value is unchanged, so
 * RaisePropertyChanged fires only on real changes.
 */
namespace DispManager.Dialogs.Data
{
    class FileTimerData : DlgDataBase
    {
        #region private data members
        private string _filePath;
        #endregion
        #region public properties
        public FileTimerData()
        {

        }

        public string FilePath
        {
            get { return _filePath; }
            set 
            {
                // Ordinal string comparison, so setting the same path again raises no
                // notification.
                if (value == _filePath)
                {
                    return;
                }
                _filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }
        private bool _timerEnabled;

        public bool TimerEnabled
        {
            get 
            {
                return _timerEnabled; 
            }
            set 
            { 
                if (value == _timerEnabled)
                {
                    return;
                }
                _timerEnabled = value;
                RaisePropertyChanged("TimerEnabled");
            }
        }
        /// <summary>
        /// Interval in seconds; its setter does not check it against the min and max properties
        /// below, and those two carry no change notification.
        /// </summary>
        private int _timerIntervalSec;

        public int TimerIntervalSec
        {
            get 
            {
                return _timerIntervalSec; 
            }
            set 
            { 
                if (value == _timerIntervalSec)
                {
                    return;
                }
                _timerIntervalSec = value;
                RaisePropertyChanged("TimerIntervalSec");
            }
        }

        // minimal timer interval
        public int MinTimerIntervalSec { get; set; }
        // maximal timer interval
        public int MaxTimerIntervalSec { get; set; }
        #endregion
    }
}
