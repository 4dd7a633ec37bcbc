using System;
using System.Threading;
using DispManager.Components.ShiftPlanning;
using DispManager.Components.RelayModule;

namespace DispManager.Components.SoundSignals
{
  /// <summary>
  /// Builds relay commands for sound signals and publishes them through PlaySound. It can turn the
  /// relays off again after TIMER_PERIOD_MS using a one-shot timer.
  /// </summary>
  abstract class SoundHandler : IDisposable
  {
    #region Private Member

    private bool _disposed = false;
    /// <summary>
    /// The period is read from settings once, when the instance is created.
    /// </summary>
    int TIMER_PERIOD_MS = Properties.Settings.Default.soundRelayPeriod;

    private Timer _threadTimer;
    /// <summary>
    /// Stays empty until InitSoundRelay is called, so an early switch-off sends an empty command.
    /// </summary>
    private string _soundRelayOff = ""; // command string: all relays off
    private int[] _soundRelay = new int[] {};

    private RelayCmdBuilder _relayCmdBuilder;
    #endregion

    #region Construction

    public SoundHandler()
    {
      // create timer thread
      _threadTimer = new Timer(ThreadTimerTick);

      _relayCmdBuilder = new RelayCmdBuilder();
    }
    #endregion

    #region Public methodes

    public void TurnOffSound()
    {
      // Raised on the caller's thread, while a timed switch-off is raised on a thread pool thread.
      // PlaySound handlers must therefore be thread safe.
      GenericValueEventArgs<string> relayArgs = new GenericValueEventArgs<string>(_soundRelayOff);
      OnPlaySound(relayArgs);
    }
    #endregion

    #region Protected methodes

    protected RelayCmdBuilder RelayCmdBuilder
    {
      get
      {
        return _relayCmdBuilder;
      }
    }

    protected void StartTimer()
    {
      // Locking together with the _disposed check prevents restarting a timer that has already
      // been disposed.
      lock (_threadTimer)
      {
        if (_disposed)
          return;

        // start thread timer
        _threadTimer.Change(TIMER_PERIOD_MS, Timeout.Infinite);
      }
    }
    private void StopTimer()
    {
      lock (_threadTimer)
      {
        // stop thread timer
        _threadTimer.Change(Timeout.Infinite, Timeout.Infinite);
      }
    }

    /// <summary>
    /// Runs on a thread pool thread; a handler's exception is logged, as it would end the process.
    /// </summary>
    private void ThreadTimerTick(object state)
    {
      try
      {
        GenericValueEventArgs<string> relayArgs = new GenericValueEventArgs<string>(_soundRelayOff);
        OnPlaySound(relayArgs);
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.TraceError(ex.ToString());
      }
    }

    /// <summary>
    /// Must be called before any signal is sent, because the bit width of GetRelayState comes from
    /// the relay count.
    /// </summary>
    protected void InitSoundRelay(int[] soundRelay)
    {
      if (soundRelay == null)
        throw new ArgumentNullException("soundRelay");

      _soundRelay = soundRelay;
      _soundRelayOff = _relayCmdBuilder.GetCmd(_soundRelay,
                                          GetRelayState(0));      // all relay off
    }

    /// <summary>
    /// Make array with relay-ports-state.
    /// </summary>
    /// <param name="nb">Decimal port number</param>
    /// <returns>Array of boolean: Index 0 --> LSB, array size --> MSB</returns>
    protected bool[] GetRelayState(int nb)
    {
      // check borders
      if (nb < 0)
        throw new ArgumentOutOfRangeException("nb < 0");
      // The check lets nb equal 2^Length through. Bits above the relay count are dropped, so 8
      // with 3 relays turns every relay off.
      if (nb > (Math.Pow(2, _soundRelay.Length)))
        throw new ArgumentOutOfRangeException("nb > max");

      // convert number to bit-array
      bool[] relayState = new bool[_soundRelay.Length];
      for (int i = 0; i < relayState.Length; i++)
          relayState[i] = (nb & (1 << i)) != 0;

      return relayState;
    }

    protected string GetRelayCmd(bool[] state)
    {
      if (state == null)
        throw new ArgumentNullException("state");

      return RelayCmdBuilder.GetCmd(_soundRelay, state);
    }

    /// <summary>
    /// sigNb is a bit mask over the relays, not the index of one relay.
    /// </summary>
    protected void FirePlaySound(int sigNb, bool autoTurnOff)
    {
      GenericValueEventArgs<string> relayArgs = new GenericValueEventArgs<string>(GetRelayCmd(GetRelayState(sigNb)));

      // play sound now (set relay)
      OnPlaySound(relayArgs);

      if (autoTurnOff)
      {
        // start timer, thread timer sets relay off
        StartTimer();
      }
    }
    #endregion

    #region IDisposable Members

    /// <summary>
    /// Public implementation of Dispose pattern callable by consumers.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Protected implementation of Dispose pattern.
    /// </summary>
    /// <param name="disposing"></param>
    private void Dispose(bool disposing)
    {
      // Only explicit Dispose does any work, because there is no finalizer.
      if (!this._disposed && disposing)
      {
        // set member, or Timer could call timerhandler when disposed
        _disposed = true;

        // stop&destroy timer
        StopTimer();
        _threadTimer.Dispose();
      }
    }
    #endregion

    #region Events

    public event EventHandler<GenericValueEventArgs<string>> PlaySound;
    protected void OnPlaySound(GenericValueEventArgs<string> args)
    {
      EventHandler<GenericValueEventArgs<string>> handler = this.PlaySound;
      if (handler != null)
      {
        handler(this, args);
      }
    }
    #endregion
  }
}
