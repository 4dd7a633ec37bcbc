/*
 * Holds a week of shift plans, one ShiftDayVM per weekday, reachable by property and through a
 * dictionary keyed by DayOfWeek. SelectedDayIndex counts from Monday as 0 to Sunday as 6, unlike
 * the DayOfWeek enum, so the two helper methods convert between them. Mode is passed on to all
 * days, and SyncDays copies the selected day's shifts to every other day. Shift data goes in and
 * out as arrays of exactly MaxShiftCount entries per day.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DispManager.Components.ShiftPlanning;
using DispManager.ViewModel;

namespace DispManager.Dialogs.Data.ShiftPlanning
{
    public class ShiftPlanVM : DlgDataBase
    {
        private int _selectedDayIndex;
        private ShiftPlanMode _mode;
        private ICommand _syncDaysCmd = null;
        /// <summary>
        /// Filled in the constructor with all seven days, so a lookup by any defined DayOfWeek
        /// succeeds.
        /// </summary>
        private Dictionary<DayOfWeek, ShiftDayVM> _shiftDay = new Dictionary<DayOfWeek, ShiftDayVM>();

        public ShiftPlanVM()
        {
            ShiftDayMo = new ShiftDayVM(DayOfWeek.Monday);
            _shiftDay.Add(DayOfWeek.Monday, ShiftDayMo);
            ShiftDayTu = new ShiftDayVM(DayOfWeek.Tuesday);
            _shiftDay.Add(DayOfWeek.Tuesday, ShiftDayTu);
            ShiftDayWe = new ShiftDayVM(DayOfWeek.Wednesday);
            _shiftDay.Add(DayOfWeek.Wednesday, ShiftDayWe);
            ShiftDayTh = new ShiftDayVM(DayOfWeek.Thursday);
            _shiftDay.Add(DayOfWeek.Thursday, ShiftDayTh);
            ShiftDayFr = new ShiftDayVM(DayOfWeek.Friday);
            _shiftDay.Add(DayOfWeek.Friday, ShiftDayFr);
            ShiftDaySa = new ShiftDayVM(DayOfWeek.Saturday);
            _shiftDay.Add(DayOfWeek.Saturday, ShiftDaySa);
            ShiftDaySu = new ShiftDayVM(DayOfWeek.Sunday);
            _shiftDay.Add(DayOfWeek.Sunday, ShiftDaySu);
            Mode = ShiftPlanMode.CycleTime;
            // Starts on today's tab, for example Wednesday gives 2. On a Monday the value equals
            // the field's initial 0, so the setter returns early and Select is not called.
            SelectedDayIndex = DayOfWeekToIndex(DateTime.Now.DayOfWeek);
        }

        public ShiftDayVM ShiftDayMo
        {
            get;
            private set;
        }

        public ShiftDayVM ShiftDayTu
        {
            get;
            private set;
        }

        public ShiftDayVM ShiftDayWe
        {
            get;
            private set;
        }

        public ShiftDayVM ShiftDayTh
        {
            get;
            private set;
        }

        public ShiftDayVM ShiftDayFr
        {
            get;
            private set;
        }

        public ShiftDayVM ShiftDaySa
        {
            get;
            private set;
        }

        public ShiftDayVM ShiftDaySu
        {
            get;
            private set;
        }

        public int SelectedDayIndex
        {
            get { return _selectedDayIndex; }
            set
            {
                // Only a real change re-triggers the error display of the newly selected day.
                if (value == _selectedDayIndex) { return; }
                _selectedDayIndex = value;
                DayOfWeek day = IndexToDayOfWeek(SelectedDayIndex);
                _shiftDay[day].Select();
                RaisePropertyChanged("SelectedDayIndex");
            }
        }

        public ShiftPlanMode Mode
        {
            get { return _mode; }
            set 
            {
                _mode = value;
                ShiftDayMo.Mode = _mode;
                ShiftDayTu.Mode = _mode;
                ShiftDayWe.Mode = _mode;
                ShiftDayTh.Mode = _mode;
                ShiftDayFr.Mode = _mode;
                ShiftDaySa.Mode = _mode;
                ShiftDaySu.Mode = _mode;
            }
        }

        public bool HasInputErrors
        {
            get
            {
                // Visits all seven DayOfWeek values, each of which is a key of the dictionary.
                foreach (DayOfWeek dow in Enum.GetValues(typeof(DayOfWeek)))
                {
                    if (_shiftDay[dow].HasInputErrors)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Sets the data for a specific day.
        /// </summary>
        /// <param name="day">The dayof week.</param>
        /// <param name="data">The data for the week day.</param>
        public void SetShiftData(DayOfWeek day, ShiftData[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Requires exactly one entry per shift slot; a shorter or longer array is rejected
            // before anything is written.
            if (data.Length != ShiftPlan.MaxShiftCount)
            {
                throw new ArgumentException("data.Length != MaxShiftCount");
            }
            ShiftDayVM sd = _shiftDay[day];
            for (int i = 0; i < ShiftPlan.MaxShiftCount; i++)
            {
                sd.GetShift(i).ShiftData = data[i];
            }
        }

        /// <summary>
        /// Gets the shift data for a specific day.
        /// </summary>
        /// <param name="day">The day of which to get the data.</param>
        /// <returns>The shift data for the day.</returns>
        public ShiftData[] GetShiftData(DayOfWeek day)
        {
            ShiftDayVM sd = _shiftDay[day];
            // A fresh array on each call, filled from the day's shifts in slot order.
            ShiftData[] result = new ShiftData[ShiftPlan.MaxShiftCount];
            for (int i = 0; i < ShiftPlan.MaxShiftCount; i++)
            {
                 result[i] = sd.GetShift(i).ShiftData;
            }
            return result;
        }

        #region Commands

        public ICommand SyncDaysCmd
        {
            get
            {
                if (_syncDaysCmd == null)
                {
                    _syncDaysCmd = new RelayCommand(SyncDays, () => { return true; });
                }
                return _syncDaysCmd;
            }
        }

        /// <summary>
        /// Overwrites the same slot of each of the other six days with the selected day's shift
        /// data, one slot at a time.
        /// </summary>
        void SyncDays()
        {
            DayOfWeek masterDay = IndexToDayOfWeek(SelectedDayIndex);
            foreach (var dow in Enum.GetValues(typeof(DayOfWeek)))
            {
                if ((DayOfWeek)dow != masterDay)
                {
                    for (int i = 0; i < ShiftPlan.MaxShiftCount; i++)
                    {
                        _shiftDay[(DayOfWeek)dow].GetShift(i).ShiftData = _shiftDay[masterDay].GetShift(i).ShiftData;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Maps the enum to a Monday-first index; for example Sunday, enum value 0, gives 6.
        /// </summary>
        private int DayOfWeekToIndex(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Friday:
                    return 4;
                case DayOfWeek.Monday:
                    return 0;
                case DayOfWeek.Saturday:
                    return 5;
                case DayOfWeek.Sunday:
                    return 6;
                case DayOfWeek.Thursday:
                    return 3;
                case DayOfWeek.Tuesday:
                    return 1;
                case DayOfWeek.Wednesday:
                    return 2;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Inverse of DayOfWeekToIndex; any index outside 0 to 6 throws.
        /// </summary>
        private DayOfWeek IndexToDayOfWeek(int index)
        {
            switch (index)
            {
                case 0:
                    return DayOfWeek.Monday;
                case 1:
                    return DayOfWeek.Tuesday;
                case 2:
                    return DayOfWeek.Wednesday;
                case 3:
                    return DayOfWeek.Thursday;
                case 4:
                    return DayOfWeek.Friday;
                case 5:
                    return DayOfWeek.Saturday;
                case 6:
                    return DayOfWeek.Sunday;
                default:
                    throw new ArgumentOutOfRangeException("index");
            }
        }
    }
}
