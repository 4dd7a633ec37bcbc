/*
 * Holds a serializable snapshot that ShiftHandler fills on each timer tick: elapsed working time,
 * actual target and actual trend.
 */
using System;

namespace DispManager.Components.ShiftPlanning
{
  [Serializable()]
  struct ActualShiftState
  {
    #region Public properties

    public TimeSpan ElapsedWorkingTime
    {
      get;
      set;
    }

    public int ActualTarget
    {
      get;
      set;
    }

    public int ActualTrend
    {
      get;
      set;
    }
    #endregion
  }
}
