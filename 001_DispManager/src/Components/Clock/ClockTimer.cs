using System;
using System.Threading;

namespace DispManager.Components.Clock
{
    /// <summary>
    /// Uhr-Timer
    /// </summary>
    public class ClockTimer
    {
        #region Private Memeber
        
        /// <summary>
        /// Verwendeter Thread-Clock.
        /// </summary>
        private Timer       _threadTimer;

        /// <summary>
        /// Letzte Sekunde die bearbeitet wurde.
        /// </summary>
        private DateTime    _lastSecondDueTime;

        /// <summary>
        /// Letzte Minute.
        /// </summary>
        private DateTime    _lastMinuteDueTime;

        /// <summary>
        /// Letzte Stunde.
        /// </summary>
        private DateTime    _lastHourDueTime;

        /// <summary>
        /// Erster Tick nach dem Start-Call.
        /// </summary>
        private bool        _firstTick;

        /// <summary>
        /// Aktivierung des Timers.
        /// </summary>
        private bool        _enabled;

        /// <summary>
        /// Fixer Zeitabstand der Überprüfung (ms).
        /// </summary>
        private const int TIMER_PERIOD_MS       = 100;

        #endregion

        #region Events

        /// <summary>
        /// <see cref="SecondTick"/>.
        /// </summary>
        public event EventHandler<EventArgs> SecondTick;

        /// <summary>
        /// <see cref="MinuteTick"/>.
        /// </summary>
        public event EventHandler<EventArgs> MinuteTick;

        /// <summary>
        /// <see cref="HourTick"/>.
        /// </summary>
        public event EventHandler<EventArgs> HourTick;

        #endregion

        #region Methoden

        /// <summary>
        /// Started den clock-Timer.
        /// </summary>
        public void Start()
        {
            if(_threadTimer == null)
            {
                // All three marks start at now; the first tick still fires all events because
                // _firstTick is set.
                _lastSecondDueTime = _lastMinuteDueTime = _lastHourDueTime = DateTime.Now;
                _firstTick = true;
                _enabled = true;
                // A new timer is created only when none exists, so a second Start is ignored.
                _threadTimer = new Timer(ThreadTimerTick);
                // Due time 0 fires the first tick at once, then every 100 ms.
                _threadTimer.Change(0,TIMER_PERIOD_MS);
            }
        }


        /// <summary>
        /// Beendet den Clock-Timer.
        /// </summary>
        public void Stop()
        {
            // After Stop, Enable throws until Start is called again.
            if(_threadTimer != null)
            {
                _threadTimer.Dispose();
                _threadTimer = null;
            }
        }

        /// <summary>
        /// <see cref="Enable"/>.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Wenn <see cref="Timer"/> nicht gestartet wurde.</exception>
        public bool Enable
        {
            get
            {
                if(_threadTimer != null)
                    return _enabled;
                else 
                    throw new InvalidOperationException("ClockTimer not startet");
            }
            set
            {
                if(_threadTimer != null)
                {
                    // Setting the same value returns early, so no tick is forced.
                    if(value != _enabled)
                        _enabled = value;
                    else
                        return;
                    if(_enabled)
                    {
                        // Re-enabling forces second, minute and hour events on the next tick.
                        _firstTick = true;
                        _threadTimer.Change(0, TIMER_PERIOD_MS);
                    }
                    else
                        _threadTimer.Change(-1, TIMER_PERIOD_MS);
                }
                else
                    throw new InvalidOperationException("ClockTimer not startet");
            }
        }

        /// <summary>
        /// <see cref="Started"/>.
        /// </summary>
        public bool Started { get { return _threadTimer != null; } }

        /// <summary>
        /// <see cref="Timer"/>-Callback.
        /// Sendet ein Ereignis, sofern seit dem letzten Tick eine Sekunde, Minute oder Stunde vergangen ist.
        /// </summary>
        private void ThreadTimerTick(object state)
        {
            try
            {
                DateTime now = DateTime.Now;

                // Measured from the last fired tick, so with 100 ms polling a second event can
                // drift by up to about 100 ms each time.
                if((now-_lastSecondDueTime).TotalSeconds >= 1 || _firstTick)
                {
                    _lastSecondDueTime = now;
                    OnSecond();
                }
                // Compares only the minute field, so a pause across exactly one hour with the same
                // minute fires no minute event.
                if(now.Minute != _lastMinuteDueTime.Minute || _firstTick)
                {
                    _lastMinuteDueTime = now;
                    OnMinute();
                }
                // Compares only the hour field; a pause of exactly a day would miss the hour
                // event.
                if(now.Hour != _lastHourDueTime.Hour || _firstTick)
                {
                    _lastHourDueTime = now;
                    OnHour();
                }
                // Cleared after all three checks so the first tick fires every event once.
                if(_firstTick)
                    _firstTick = false;
            }
            catch(Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.ToString());
            }
        }

        /// <summary>
        /// Ereignis des Sekunden Ticks.
        /// </summary>
        protected virtual void OnSecond()
        {
            // Copying the delegate first keeps a concurrent unsubscribe from leaving a null
            // between the check and the call.
            EventHandler<EventArgs> tempSecondTick = SecondTick;

            if(tempSecondTick != null)
                tempSecondTick(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Ereignis des Minuten Ticks.
        /// </summary>
        protected virtual void OnMinute()
        {
            EventHandler<EventArgs> tempMinuteTick = MinuteTick;

            if(tempMinuteTick != null)
                tempMinuteTick(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Ereignis des Stunden Ticks.
        /// </summary>
        protected virtual void OnHour()
        {
            EventHandler<EventArgs> tempHourTick = HourTick;

            if(tempHourTick != null)
                tempHourTick(this, System.EventArgs.Empty);
        }
        #endregion
    }
}
