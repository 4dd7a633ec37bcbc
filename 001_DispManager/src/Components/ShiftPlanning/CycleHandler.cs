/*
 * Runs a background loop that, about every CycleDelay milliseconds, copies the state of the
 * assigned ShiftHandler. It turns differences between successive snapshots into shift-start,
 * shift-end, pause-start and pause-end callbacks for a subclass, then calls the matching shift,
 * pause or no-shift work and finally the end-of-cycle work. Start needs ShiftHandler to be set and
 * launches one long-running task; Stop cancels that task and waits for it. Each cycle runs under
 * _lockCycle, so the protected ShiftState and ActualShiftState getters never return a snapshot
 * that a cycle has only half written.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace DispManager.Components.ShiftPlanning
{
  abstract class CycleHandler
  {
    #region Private Members

    private Task _cycleTask;                                    // task
    private CancellationTokenSource _ctsCycle;                  // for cancel

    /// <summary>
    /// Holds the previous cycle's snapshot and is null until the first cycle has finished.
    /// IsNewShiftStarted uses it to detect a new shift, and ShiftEnd and PauseEnd take their day
    /// and indices from it.
    /// </summary>
    private ShiftState? _lastShiftState = null;
    private ShiftState _shiftState = new ShiftState();
    private ActualShiftState _actualShiftState = new ActualShiftState();
    private bool _shiftStart = false;                           // shift start
    private bool _shiftEnd = false;                             // shift end
    private bool _pauseStart = false;                           // pause start
    private bool _pauseEnd = false;                             // pause end

    /// <summary>
    /// These flags remember whether the last cycle was inside a pause or a shift. They turn the
    /// level states reported by ShiftHandler into one-shot start and end callbacks.
    /// </summary>
    private bool _isPause = false;
    private bool _isShift = false;

    private ShiftHandler _shiftHandler = null;
    private int _cycleDelay;                                    // cycle-time in [ms]
    #endregion

    #region Construction

    public CycleHandler()
    {
      CycleDelay = 10; // [ms]
    }
    #endregion

    #region Protected methodes

    protected abstract void DoShiftWork(DayOfWeek shiftDay, int shiftIndex);
    protected abstract void DoPauseWork();
    protected abstract void DoNoShiftWork();
    protected abstract void DoCycleEndWork();

    protected abstract void ShiftStart(DayOfWeek shiftDay, int shiftIndex);
    protected abstract void ShiftEnd(DayOfWeek shiftDay, int shiftIndex);
    protected abstract void PauseStart(DayOfWeek shiftDay, int shiftIndex, int pauseIndex);
    protected abstract void PauseEnd(DayOfWeek shiftDay, int shiftIndex, int pauseIndex);
    #endregion

    #region Protected properties

    /// <summary>
    /// The lock is held for a whole DoCycle, so subclass callbacks run while it is held. A reader
    /// on another thread blocks until the cycle finishes, while a callback can re-enter it on the
    /// same thread.
    /// </summary>
    protected object _lockCycle = new object();
    #endregion

    #region Public properties

    public ShiftHandler ShiftHandler
    {
      get
      {
        return _shiftHandler;
      }
      set
      {
        _shiftHandler = value;
      }
    }

    public int CycleDelay
    {
      get
      {
        return _cycleDelay;
      }
      set
      {
        _cycleDelay = value;
      }
    }

    public ShiftState? LastShiftState
    {
      get
      {
        lock (_lockCycle)
        {
          return _lastShiftState;
        }
      }
      // This is not locked because it may only be set while no task exists. A preset value changes
      // the first cycle: if it has the same day and shift index as a current shift,
      // IsNewShiftStarted returns false and no ShiftStart is raised.
      set
      {
        if (_cycleTask != null)
          throw new InvalidOperationException("CycleHandler not stoped!");

        _lastShiftState = value;
      }
    }

    protected ShiftState ShiftState
    {
      get
      {
        lock (_lockCycle)
        {
          return _shiftState;
        }
      }
    }

    protected ActualShiftState ActualShiftState
    {
      get
      {
        lock (_lockCycle)
        {
          return _actualShiftState;
        }
      }
    }

    protected bool IsRunning
    {
      get
      {
        return _cycleTask != null;
      }
    }
    #endregion

    #region Public methodes

    /// <summary>
    /// Throws if no ShiftHandler is set, and does nothing while already running. InitStart clears
    /// the pause and shift flags, but _lastShiftState is kept from the last run.
    /// </summary>
    public void Start()
    {
      if (ShiftHandler == null)
        throw new ArgumentNullException("ShiftHandler");

      // job already started
      if (_cycleTask != null)
        return;

      InitStart();

      _ctsCycle = new CancellationTokenSource();

      // LongRunning asks the default scheduler for a dedicated thread, since the loop only returns
      // when it is cancelled.
      _cycleTask = Task.Factory.StartNew(() => CycleTask(_ctsCycle.Token),
                              _ctsCycle.Token,
                              TaskCreationOptions.LongRunning,
                              TaskScheduler.Default);
    }

    /// <summary>
    /// Blocks the caller until the loop notices the cancellation. That takes at most about one
    /// CycleDelay plus the cycle that is running at the time.
    /// </summary>
    public void Stop()
    {
      // job not started
      if (_cycleTask == null)
        return;

      // request cancel
      _ctsCycle.Cancel();

      try
      {
        // now wait for end
        _cycleTask.Wait();
      }
      catch (AggregateException ex)
      {
        // Cancelling makes Wait throw a TaskCanceledException wrapped in an AggregateException,
        // and Handle swallows only that. Any other exception, such as one thrown by a subclass
        // callback, is rethrown.
        ex.Flatten().Handle(e => e is TaskCanceledException);
      }
      finally
      {
        try
        {
          _cycleTask.Dispose();
        }
        catch (Exception)
        { }

        // This runs in finally, so Start works again even after Wait has rethrown a faulted loop.
        _cycleTask = null;
      }
    }
    #endregion

    #region Protected methodes virtual

    /// <summary>
    /// An override that skips the base keeps the flags from the last run, so the first cycle after
    /// a restart can raise end callbacks.
    /// </summary>
    protected virtual void InitStart()
    {
      _isPause = false;
      _isShift = false;
    }

    protected virtual void DoResetStatusFlags()
    {
      _shiftStart = false;
      _shiftEnd = false;
      _pauseStart = false;
      _pauseEnd = false;
    }
    #endregion

    #region Private methodes

    /// <summary>
    /// WaitOne returns early on cancellation, so Stop does not wait a full delay. The throw after
    /// it ends the loop in the way Stop expects.
    /// </summary>
    private void CycleTask(CancellationToken cancelToken)
    {
      while (true)
      {
        // cycle work in critical section
        lock (_lockCycle)
        {
          DoCycle();
        }

        // wait for cycle delay or cancel
        cancelToken.WaitHandle.WaitOne(CycleDelay);
        // exit thread if shutdown is signled
        cancelToken.ThrowIfCancellationRequested();
      }
    }

    /// <summary>
    /// Example: if one snapshot is in a pause of shift 0 on Monday and the next is outside any
    /// shift, the second cycle raises ShiftEnd(Monday, 0), then PauseEnd with the stored pause
    /// index, then DoNoShiftWork and DoCycleEndWork.
    /// </summary>
    private void DoCycle()
    {
      DoResetStatusFlags();

      // Each read takes the handler's own lock, so each snapshot is consistent on its own. The two
      // are read separately, though, and a timer tick can fall between them.
      _shiftState = _shiftHandler.State;
      _actualShiftState = _shiftHandler.ActualState;


      if (IsNewShiftStarted(_lastShiftState, _shiftState))
      {
        // Handling shift-end
        // happens when:
        // - _lastshiftState == null --> Cycle first start
        // - _lastshiftState.ShiftDay != _shiftState.ShiftDay --> Shift day changed from i.e. Monday to Tuesday
        // - _lastshiftState.ShiftIndex != _shiftState.ShiftIndex --> Shift of the day changed (Shift-1-End, Shift-2-Start)
        if (_isShift && _lastShiftState.HasValue) // is shift started?
        {
          _shiftEnd = true;

          ShiftEnd(_lastShiftState.Value.ShiftDay, _lastShiftState.Value.ShiftIndex);
        }

        // handling shift-start
        _shiftStart = true;

        // If the old shift was still marked active, its ShiftEnd has been raised just before this,
        // with the previous snapshot's day and index.
        ShiftStart(_shiftState.ShiftDay, _shiftState.ShiftIndex);
      }

      // at shift
      if (_shiftState.IsShift)
      {
        _isShift = true;

        if (!_shiftState.IsPause)
        {
          if (_isPause && _lastShiftState.HasValue)
          {
            _pauseEnd = true;

            // If a shift change and a pause end fall in the same cycle, this PauseEnd comes after
            // the old shift's ShiftEnd and the new shift's ShiftStart. It uses the previous
            // snapshot, because that holds the pause that just ended.
            PauseEnd(_lastShiftState.Value.ShiftDay, _lastShiftState.Value.ShiftIndex, _lastShiftState.Value.PauseIndex);
          }

          _isPause = false;

          DoShiftWork(_shiftState.ShiftDay, _shiftState.ShiftIndex);
        }
        else // at pause
        {
          // Only the first cycle of a pause raises PauseStart. Moving straight from one pause to
          // another in the same shift raises neither an end nor a start, because only _isPause is
          // compared and not the pause index.
          if (!_isPause)
          {
            _pauseStart = true;

            PauseStart(_shiftState.ShiftDay, _shiftState.ShiftIndex, _shiftState.PauseIndex);
          }

          _isPause = true;

          DoPauseWork();
        }
      }
      else // at no shift
      {
        // shift-end handling
        if (_isShift && _lastShiftState.HasValue)
        {
          _shiftEnd = true;

          ShiftEnd(_lastShiftState.Value.ShiftDay, _lastShiftState.Value.ShiftIndex);
        }

        // pause-end handling
        if (_isPause && _lastShiftState.HasValue)
        {
          _isPause = false;

          _pauseEnd = true;

          PauseEnd(_lastShiftState.Value.ShiftDay, _lastShiftState.Value.ShiftIndex, _lastShiftState.Value.PauseIndex);
        }

        // This is cleared after both checks, so a cycle outside any shift raises ShiftEnd and
        // PauseEnd once and not again on the next cycle.
        _isShift = false;

        DoNoShiftWork();
      }

      // Runs after every branch, including a cycle that only raised start or end callbacks.
      DoCycleEndWork();

      // save current state too _lastshiftState
      _lastShiftState = _shiftState;
    }

    /// <summary>
    /// Returns true only when a shift is current and either there is no previous snapshot or the
    /// day or shift index differs. Example: last Monday/1 and current Monday/2 gives true; a
    /// current state outside any shift gives false whatever came before.
    /// </summary>
    private bool IsNewShiftStarted(ShiftState? lastState, ShiftState currentState)
    {
      // first cycle, no lastState
      if (!lastState.HasValue)
      {
        if (currentState.IsShift) // and shift on
          return true;
        else                      // no shift
          return false;
      }

      // no shift
      if (!currentState.IsShift)
        return false;

      // day changed
      if (currentState.ShiftDay != lastState.Value.ShiftDay)
        return true;

      // shift changed
      if (currentState.ShiftIndex != lastState.Value.ShiftIndex)
        return true;

      // no changes
      return false;
    }
    #endregion
  }
}
