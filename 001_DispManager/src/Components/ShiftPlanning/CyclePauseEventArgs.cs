/*
 * Event data for pause callbacks: the shift's day and index plus a pause index, all fixed when
 * constructed.
 */
using System;

namespace DispManager.Components.ShiftPlanning
{
  public class CyclePauseEventArgs : CycleShiftEventArgs
  {
    #region Construction

    public CyclePauseEventArgs(DayOfWeek shiftDay, int shiftIndex, int pauseIndex)
      : base(shiftDay, shiftIndex)
    {
      PauseIndex = pauseIndex;
    }
    #endregion

    #region Public properties
    public int PauseIndex
    {
      get;
      private set;
    }
    #endregion
  }
}
