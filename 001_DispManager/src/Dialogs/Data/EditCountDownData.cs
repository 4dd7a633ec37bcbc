/*
 * Exposes a countdown duration to a dialog as separate hour, minute and second fields, with
 * CountDown converting between those fields and a TimeSpan; the error interface reports no errors.
 */
using System;
using System.ComponentModel;

namespace DispManager.Dialogs.Data
{
    public class EditCountDownData : DlgDataBase, IDataErrorInfo
    {
        public EditCountDownData()
        {

        }
        public TimeSpan CountDown
        {
            // TimeSpan normalizes out-of-range parts, so 0 h 90 min 0 s reads back as 1:30:00.
            get { return new TimeSpan(CycleHour, CycleMinute, CycleSecond); }
            // Days fold into hours and milliseconds are dropped: 1 day 02:03:04.5 sets 26, 3 and
            // 4.
            set { CycleHour = value.Hours + value.Days * 24;
                CycleMinute = value.Minutes;
                CycleSecond = value.Seconds; 
            }
        }

        private int _cycleHour;
        public int CycleHour
        {
            get => _cycleHour;
            set
            {
                // Raises a notification on every assignment, even when the value is unchanged.
                _cycleHour = value;
                RaisePropertyChanged(nameof(CycleHour));
            }
        }

        private int _cycleMinute;
        public int CycleMinute
        {
            get => _cycleMinute;
            set
            {
                _cycleMinute = value;
                RaisePropertyChanged(nameof(CycleMinute));
            }
        }

        private int _cycleSecond;
        public int CycleSecond
        {
            get => _cycleSecond;
            set
            {
                _cycleSecond = value;
                RaisePropertyChanged(nameof(CycleSecond));
            }
        }

        #region IDataErrorInfo Interface
        public string Error
        {
            get { return null; }
        }

        public string this[string propertyName]
        {
            get { return null; }
        }

        #endregion
    }
}
