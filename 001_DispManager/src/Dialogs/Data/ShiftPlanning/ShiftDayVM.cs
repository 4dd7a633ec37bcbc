/*
 * Groups the shifts of one weekday and keeps their times in order. A change to the begin or end of
 * one shift pushes the next shift's begin up to at least that end, and its end up to at least its
 * begin. Mode and validation requests are passed on to every shift, and HasInputErrors reports
 * whether any shift holds an error.
 */
using System;
using DispManager.Components.ShiftPlanning;

namespace DispManager.Dialogs.Data.ShiftPlanning
{
    public class ShiftDayVM : DlgDataBase
    {
        private ShiftPlanMode _mode;

        /// <summary>
        /// Fixed at ShiftPlan.MaxShiftCount entries; the constructor reads indices 0 to 3, so that
        /// count must be at least 4.
        /// </summary>
        ShiftVM[] _shift = new ShiftVM[ShiftPlan.MaxShiftCount];

        public ShiftDayVM(DayOfWeek day)
        {
            Day = day;
            for (int i = 0; i < _shift.Length; i++)
            {
                _shift[i] = new ShiftVM();
                _shift[i].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(HandleShiftPropertyChanged);
                // Gives each shift a name made of the day and its index, for example
                // Monday_Shift_0.
                _shift[i].ShiftName = Day.ToString() + "_Shift_" + i;
            }
            Shift1 = _shift[0];
            Shift2 = _shift[1];
            Shift3 = _shift[2];
            Shift4 = _shift[3];

            // With validation off on the fourth shift, changes to the third shift never move it.
            Shift4.EnableTimeValidation = false;
        }

        /// <summary>
        /// Gets the day of week for the shifts.
        /// </summary>
        public DayOfWeek Day
        {
            get;
            private set;
        }

        public ShiftVM Shift1 
        { 
            get; 
            private set; 
        }

        public ShiftVM Shift2
        {
            get;
            private set;
        }

        public ShiftVM Shift3
        {
            get;
            private set;
        }

        public ShiftVM Shift4
        {
            get;
            private set;
        }


        public ShiftPlanMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                Shift1.Mode = _mode;
                Shift2.Mode = _mode;
                Shift3.Mode = _mode;
                Shift4.Mode = _mode;
            }
        }

        public bool HasInputErrors
        {
            get
            {
                for (int i = 0; i < _shift.Length; i++)
                {
                    if (_shift[i].HasInputError)
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// Bounds-checked access by position, for callers that loop up to MaxShiftCount.
        /// </summary>
        public ShiftVM GetShift(int index)
        {
            if (index < 0) { throw new ArgumentOutOfRangeException("index < 0"); }
            if (index >= ShiftPlan.MaxShiftCount) { throw new ArgumentOutOfRangeException("index >= ShiftPlan.MaxShiftCount"); }
            return _shift[index];
        }

        /// <summary>
        /// Makes every shift report its error state again, for example when this day becomes the
        /// visible one.
        /// </summary>
        public void Select()
        {
            foreach (ShiftVM item in _shift)
            {
                item.TriggerErrorInfo();
            }
        }

        private void HandleShiftPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShiftBegin" || e.PropertyName == "ShiftEnd")
            {
                ShiftVM item = (ShiftVM)sender;
                int indexOfChangedShift = -1;
                for (int i = 0; i < _shift.Length; i++)
                {
                    if (item == _shift[i])
                    {
                        indexOfChangedShift = i;
                        break;
                    }
                }
                ValidateShiftTimes(indexOfChangedShift);
            }
        }

        /// <summary>
        /// Compares only the changed shift with its direct successor. For example, if this shift
        /// ends at 8 and the next runs from 6 to 7, the next becomes 8 to 8. The last shift has no
        /// successor.
        /// </summary>
        private void ValidateShiftTimes(int shiftIndex)
        {
            if (shiftIndex >= _shift.Length - 1) { return; } // last shift no validation needed

            int nextIndex = shiftIndex + 1;

            if (!_shift[nextIndex].EnableTimeValidation) { return; }

            ShiftData thisData = _shift[shiftIndex].ShiftDataInternal;
            ShiftData nextData = _shift[nextIndex].ShiftDataInternal;

            bool changed = false;
            if (nextData.Begin < thisData.End)
            {
                nextData.Begin = thisData.End;
                changed = true;
            }
            if (nextData.Begin > nextData.End)
            {
                nextData.End = nextData.Begin;
                changed = true;
            }

            if (changed)
            {
                // Writes the adjusted times back through the ShiftData setter and recalculates the
                // dependent values.
                _shift[nextIndex].ShiftData = nextData;
                _shift[nextIndex].RecalcShiftData();
            }
        }

    }
}
