/*
 * Event data naming a shift by its day of week and shift index. Both are set once in the
 * constructor and are read-only afterwards.
 */
using System;

namespace DispManager.Components.ShiftPlanning
{
  public class CycleShiftEventArgs : EventArgs
  {
    #region Construction

    public CycleShiftEventArgs(DayOfWeek shiftDay, int shiftIndex)
    {
      ShiftDay = shiftDay;
      ShiftIndex = shiftIndex;
    }
    #endregion
  
    #region Public properties

    public DayOfWeek ShiftDay
    {
      get;
      private set;
    }

    public int ShiftIndex
    {
      get;
      private set;
    }
    #endregion
  }
}
