/*
 * Describes one shift: whether it is enabled, its begin and end times, a fixed number of pauses
 * with their own times and enabled flags, and the derived net working time, cycle time and target
 * value. Each Calc method derives one figure from the others, so order matters: run
 * CalcNetWorkingTime first, then CalcCycleTime from a target or CalcTargetValue from a cycle time.
 * Clone copies the pause arrays too, so a copy can be edited without changing the original.
 */
using System;
using System.Linq;

namespace DispManager.Components.ShiftPlanning
{
  [Serializable()]
  public class ShiftData : ICloneable
  {
    #region Private members

    /// <summary>
    /// Three parallel arrays indexed by pause number, each sized to PauseCount in the constructor
    /// and never resized.
    /// </summary>
    private DateTime[] _pauseBegin;
    private DateTime[] _pauseEnd;
    private bool[] _pauseEnabled;
    #endregion

    #region Public constructors

    /// <summary>
    /// Pauses start enabled and set to the default time, while the shift itself starts disabled. A
    /// pause count of zero is allowed and gives empty arrays.
    /// </summary>
    public ShiftData(int pauseCount)
    {
      if (pauseCount < 0)
        throw new ArgumentOutOfRangeException("nbPause");

      Enabled = false;
      Begin = ShiftPlan.NormDefaultTime();
      End = ShiftPlan.NormDefaultTime();
      NetWorkingTime = new TimeSpan();
      TargetValue = 0;
      CycleTime = new TimeSpan();

      // pause items
      PauseCount = pauseCount;
      _pauseBegin = new DateTime[PauseCount];
      _pauseEnd = new DateTime[PauseCount];
      _pauseEnabled = new bool[PauseCount];

      for (int nb = 0; nb < PauseCount; nb++)
      {
        _pauseBegin[nb] = ShiftPlan.NormDefaultTime();
        _pauseEnd[nb] = ShiftPlan.NormDefaultTime();
        _pauseEnabled[nb] = true;
      }
    }
    #endregion

    #region Public properties

    public bool Enabled
    {
      get;
      set;
    }

    public DateTime Begin
    {
      get;
      set;
    }

    public DateTime End
    {
      get;
      set;
    }

    public int PauseCount
    {
      get;
      private set;
    }

    public TimeSpan NetWorkingTime
    {
      get;
      set;
    }

    public int TargetValue
    {
      get;
      set;
    }

    public TimeSpan CycleTime
    {
      get;
      set;
    }
    #endregion

    #region Public methodes

    /// <summary>
    /// Each pause accessor checks the index and throws ArgumentException outside 0 to PauseCount-1.
    /// </summary>
    public DateTime GetPauseBegin(int index)
    {
      if (index < 0)
        throw new ArgumentException("index <0");
      if (index >= PauseCount)
        throw new ArgumentException("index >= PauseCount");

      return _pauseBegin[index];
    }

    public void SetPauseBegin(int index, DateTime begin)
    {
      if (index < 0)
        throw new ArgumentException("index <0");
      if (index >= PauseCount)
        throw new ArgumentException("index >= PauseCount");

      _pauseBegin[index] = begin;
    }

    public DateTime GetPauseEnd(int index)
    {
      if (index < 0)
        throw new ArgumentException("index <0");
      if (index >= PauseCount)
        throw new ArgumentException("index >= PauseCount");

      return _pauseEnd[index];
    }

    public void SetPauseEnd(int index, DateTime end)
    {
      if (index < 0)
        throw new ArgumentException("index <0");
      if (index >= PauseCount)
        throw new ArgumentException("index >= PauseCount");

      _pauseEnd[index] = end;
    }

    public bool IsPauseEnabled(int index)
    {
      if (index < 0)
        throw new ArgumentException("index <0");
      if (index >= PauseCount)
        throw new ArgumentException("index >= PauseCount");

      return _pauseEnabled[index];
    }

    public void SetPauseEnabled(int index, bool enabled)
    {
      if (index < 0)
        throw new ArgumentException("index <0");
      if (index >= PauseCount)
        throw new ArgumentException("index >= PauseCount");

      _pauseEnabled[index] = enabled;
    }

    /// <summary>
    /// A negative End - Begin is read as crossing midnight and one day is added; equal times give
    /// zero, not a full day. Example with times on the same date: begin 22:00 and end 06:00 gives
    /// -16 h plus 24 h, so 8 h. An enabled pause from 23:50 to 00:20 likewise counts as 30 min,
    /// which leaves 7.5 h. Pauses longer than the shift give a negative result.
    /// </summary>
    public void CalcNetWorkingTime()
    {
      // Berechnen der Netto-Arbeitszeit
      TimeSpan timeDiff = End - Begin;
      double totalSeconds = timeDiff.TotalSeconds;
      if (totalSeconds < 0.0)
        totalSeconds = 86400 + totalSeconds;

      for (int j = 0; j < PauseCount; j++)
      {
        if (IsPauseEnabled(j))
        {
          // substract pause (end - begin) from difference between end and begin shift
          timeDiff = GetPauseEnd(j) - GetPauseBegin(j);
          double pauseSeconds = timeDiff.TotalSeconds;
          if (pauseSeconds < 0.0)
            pauseSeconds = 86400 + pauseSeconds;

          totalSeconds -= pauseSeconds;
        }
      }

      NetWorkingTime = TimeSpan.FromSeconds(totalSeconds);
    }

    /// <summary>
    /// Example: 7.5 h net (27000 s) with a target of 450 gives 60 s per unit. A target of zero or
    /// less, or a negative net time, gives zero.
    /// </summary>
    public void CalcCycleTime()
    {
      // Ermitteln der Taktzeit
      double netWorkTime = NetWorkingTime.TotalSeconds;

      if (netWorkTime >= 0.0 && TargetValue > 0)
      {
        double cycleTimeSeconds =  netWorkTime / TargetValue;
        CycleTime = TimeSpan.FromSeconds(cycleTimeSeconds);
      }
      else
        CycleTime = TimeSpan.FromSeconds(0.0);
    }

    /// <summary>
    /// The cast truncates, so 27000 s at a cycle time of 70 s gives 385, not 385.7. A zero cycle
    /// time gives zero instead of a division.
    /// </summary>
    public void CalcTargetValue()
    {
      // Ermitteln der Sollmenge
      double netWorkTime = NetWorkingTime.TotalSeconds;
      double cycleTime = CycleTime.TotalSeconds;

      if (netWorkTime >= 0.0 && cycleTime > 0.0)
        TargetValue = (int)(netWorkTime / cycleTime);
      else
        TargetValue = 0;
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// MemberwiseClone shares the arrays, so each one is cloned again. Their DateTime and bool
    /// elements are values, so the copy's pause data is independent of the original.
    /// </summary>
    public object Clone()
    {
      ShiftData copy = (ShiftData)MemberwiseClone();
      copy._pauseBegin = (DateTime[])_pauseBegin.Clone();
      copy._pauseEnd = (DateTime[])_pauseEnd.Clone();
      copy._pauseEnabled = (bool[])_pauseEnabled.Clone();
      return copy;
    }
    #endregion
  }
}
