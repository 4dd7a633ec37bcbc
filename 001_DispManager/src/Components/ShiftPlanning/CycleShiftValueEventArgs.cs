/*
 * Adds one value of any type to the shift event data, fixed at construction, so a shift event can
 * carry a result.
 */
using System;

namespace DispManager.Components.ShiftPlanning
{
  public class CycleShiftValueEventArgs<T> : CycleShiftEventArgs
  {
    #region Construction

    public CycleShiftValueEventArgs(DayOfWeek shiftDay, int shiftIndex, T value)
      : base(shiftDay, shiftIndex)
    {
      Value = value;
    }
    #endregion

    #region Public properties

    public T Value
    {
      get;
      private set;
    }
    #endregion
  }
}
