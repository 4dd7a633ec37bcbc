/*
 * Owns the shift plan of one named shift. It loads the plan from storage when constructed, lets
 * the user edit it in a modal dialog and stores the result. On a thread-pool timer it recomputes
 * the current shift, pause and progress state. The plan and the computed state are accessed under
 * _syncShiftPlan, so timer ticks, dialog updates and readers such as CycleHandler do not
 * interleave. The timer is created without a due time, so State keeps default values until
 * StartRequest is called.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading;
using DispManager.Components.Storage;
using DispManager.Dialogs;
using DispManager.Dialogs.Data.ShiftPlanning;

namespace DispManager.Components.ShiftPlanning
{
  class ShiftHandler : IDisposable
  {
    #region Private members

    private ShiftPlan _shiftPlan;
    private object _syncShiftPlan = new object();

    private bool _disposed = false;

    private Timer _statusRequestTimer;
    private int _requestTimeMS = 500;
    private ShiftState _state;
    private ActualShiftState _actualState;

    /// <summary>
    /// Set by callers and passed to GetActualTrend on every tick.
    /// </summary>
    private int _actualValue;

    #endregion

    #region Public constructors

    /// <summary>
    /// Throws on a null or empty name, since the name also names the storage file. If no stored
    /// plan can be read, the new plan created here stays in place.
    /// </summary>
    public ShiftHandler(string name, int pauseCount)
    {
      if (name == null)
        throw new ArgumentNullException("name");
      if (name.Length == 0)
        throw new ArgumentException("name.Length == 0");

      Name = name;
      _shiftPlan = new ShiftPlan(pauseCount);
      DisplayName = "";
      ShiftPlanMode = ShiftPlanMode.CycleTime;

      // Load runs before the timer is created, so no tick can read the plan while days are being
      // replaced.
      Load();

      // create request-timer
      _statusRequestTimer = new Timer(HandleStatusRequestTimer);
    }
    #endregion

    #region Public properities

    /// <summary>
    /// The name of the shift, shown on sift editor title bar and the view
    /// </summary>
    public string DisplayName
    {
      get;
      set;
    }

    /// <summary>
    /// The name of the shift, used by shift engine
    /// </summary>
    public string Name
    {
      get;
      private set;
    }

    /// <summary>
    /// Mode: shift-plan use cycle-time or target value
    /// </summary>
    public ShiftPlanMode ShiftPlanMode
    {
      get;
      set;
    }

    /// <summary>
    /// Request time in [ms] for update shift state information
    /// </summary>
    public int RequestTimeMS
    {
      get
      {
        return _requestTimeMS;
      }
      set
      {
        // Zero or less is rejected. A new value takes effect on the next StartRequest, because a
        // running timer keeps its period.
        if (value <= 0)
          throw new ArgumentException("RequestTimeMS <=0");

        _requestTimeMS = value;
      }
    }

    public ShiftState State
    {
      get
      {
        lock (_syncShiftPlan)
        {
          return _state;
        }
      }
    }

    public ActualShiftState ActualState
    {
      get
      {
        lock (_syncShiftPlan)
        {
          return _actualState;
        }
      }
    }

    public int ActualValue
    {
      get
      {
        lock (_syncShiftPlan)
        {
          return _actualValue;
        }
      }
      set
      {
        lock (_syncShiftPlan)
        {
          _actualValue = value;
        }
      }
    }
    #endregion

    #region Public methodes

    public void StartRequest()
    {
      // A due time of zero runs the first tick at once on a thread-pool thread, then one tick
      // every RequestTimeMS.
      _statusRequestTimer.Change(0, RequestTimeMS);
    }

    public void StopRequest()
    {
      // An infinite due time stops further ticks, but a tick that is already running still
      // finishes.
      _statusRequestTimer.Change(Timeout.Infinite, 0);
    }

    /// <summary>
    /// Builds a WPF window owned by the main window, so it has to run on the UI thread. On OK the
    /// dialog's data is copied back into the plan and stored under the lock; on cancel the plan is
    /// not changed.
    /// </summary>
    public void EditShiftPlan()
    {
      ShiftPlanDlg shiftPlan = new ShiftPlanDlg();
      shiftPlan.Owner = Application.Current.MainWindow;
      shiftPlan.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      shiftPlan.Mode = ShiftPlanMode;

      if (DisplayName != "")
      {
        string newTitle = shiftPlan.Title + " '" + DisplayName + "'";
        shiftPlan.Title = newTitle;
      }

      // send data to dialog
      foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
        shiftPlan.SetShiftData(day, _shiftPlan.GetShiftData(day));

      // open shift plan dialog
      if (shiftPlan.ShowDialog() == true)
      {
        lock (_syncShiftPlan)
        {
          // copy editor-data to shift-data
          foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            _shiftPlan.SetShiftData(day, shiftPlan.GetShiftData(day));

          // Store takes the same lock again, which Monitor allows on the same thread.
          Store();
        }
      }
    }
    #endregion

    #region IDisposable Members
    
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// _disposed makes repeated calls do nothing. The timer is stopped before it is disposed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!_disposed)
      {
        if (disposing)
        {
          // no request handling anymore
          StopRequest();

          // Dispose managed resources.
          _statusRequestTimer.Dispose();
        }

        _disposed = true;
      }
    }
    #endregion

    #region Storage methodes

    /// <summary>
    /// Copies every day of the loaded file into the plan. If the file cannot be read, the plan
    /// keeps what it had.
    /// </summary>
    private void Load()
    {
      lock (_syncShiftPlan)
      {
        ShiftPlanStorage storage = new ShiftPlanStorage(Name, "dat");

        if (storage.Load())
        {
          foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
          {
            _shiftPlan.SetShiftData(day, storage.GetShiftData(day));
          }
        }
      }
    }

    /// <summary>
    /// Builds a new storage object, fills all seven days from the plan and writes them as one file
    /// named after Name with extension dat. The storage rejects a day whose array length differs
    /// from ShiftPlan.MaxShiftCount.
    /// </summary>
    private void Store()
    {
      lock (_syncShiftPlan)
      {
        // Copy from _shiftPlan to storage
        // No methode for storing shift plan, the storagre is for loading from shift plan and store shift plan data.

        ShiftPlanStorage storage = new ShiftPlanStorage(Name, "dat");

        foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
        {
          storage.SetShiftData(day, _shiftPlan.GetShiftData(day));
        }

        storage.Store();
      }
    }
    #endregion

    #region Request methodes

    /// <summary>
    /// The fields of _state and _actualState are written in place under the lock, so a reader gets
    /// either the old or the new snapshot in full.
    /// </summary>
    private void HandleStatusRequestTimer(object state)
    {
      lock (_syncShiftPlan)
      {
        DayOfWeek shiftDay;
        int shiftIndex;

        // request shift state
        bool isShift = _shiftPlan.GetShift(out shiftDay, out shiftIndex);
        _state.IsShift = isShift;
        _state.ShiftDay = shiftDay;
        _state.ShiftIndex = shiftIndex;

        int pauseIndex;
        // GetPause also returns a day and shift index into the locals, but _state keeps the ones
        // from GetShift and takes only the pause index here.
        bool isPause = _shiftPlan.GetPause(out shiftDay, out shiftIndex, out pauseIndex);
        _state.IsPause = isPause;
        _state.PauseIndex = pauseIndex;

        // Outside a shift the plan figures are zeroed and TargetValue is set to -1, which keeps it
        // apart from a real target of zero.
        _state.NetWorkingTime = isShift ? _shiftPlan.GetNetWorkingTime(_state.ShiftDay, _state.ShiftIndex) : TimeSpan.FromSeconds(0.0);
        _state.CycleTime = isShift ? _shiftPlan.GetCycleTime(_state.ShiftDay, _state.ShiftIndex) : TimeSpan.FromSeconds(0.0);
        _state.TargetValue = isShift ? _shiftPlan.GetTargetValue(_state.ShiftDay, _state.ShiftIndex) : -1;

        // request shift actual state
        TimeSpan elapsedWorkingTime;
        bool isWorking = _shiftPlan.GetElapsedWorkingTime(out elapsedWorkingTime);
        _actualState.ElapsedWorkingTime = isWorking ? elapsedWorkingTime : TimeSpan.FromSeconds(0.0);

        // The trend is computed right after this from ActualValue, whose getter re-enters the lock
        // already held on this thread.
        _actualState.ActualTarget = _shiftPlan.GetActualTarget();

        // attention: ActualTarget must be set already in _actualState
        _actualState.ActualTrend = _shiftPlan.GetActualTrend(ActualValue);
      }
    }
    #endregion
  }
}
