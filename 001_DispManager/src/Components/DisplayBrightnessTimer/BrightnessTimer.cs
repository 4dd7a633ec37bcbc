using System;
using System.Threading;
using DispManager.Components.Helper;

namespace DispManager.Components.DisplayBrightnessTimer
{
    /// <summary>
    /// BrightnessTimer checks every 100 milliseconds, from its creation on, if the dimmed or the
    /// lighted time of its BrightnessTimerItem is reached and raises the BrightnessEvent with the
    /// brightness of that time.
    /// </summary>
    public class BrightnessTimer : IBrightnessTimer, IDisposable
    {
        private System.Threading.Timer _threadTimer;
        private DateTimeComparer _dtComparer = new DateTimeComparer();
        private object _syncTimerItem = new object();
        private BrightnessTimerItem _timerItem;

        /// <summary>
        /// Initializes a new instance of the BrightnessTimer class and starts it.
        /// </summary>
        public BrightnessTimer()
        {
            _threadTimer = new System.Threading.Timer(new TimerCallback(this.ThreadTimerTick));
            _threadTimer.Change(0, 100);
        }

        /// <summary>
        /// Gets or sets the BrightnessTimerItem; null switches nothing.
        /// </summary>
        public BrightnessTimerItem TimerItem
        {
            get
            {
                lock (_syncTimerItem)
                {
                    return _timerItem;
                }
            }
            set
            {
                lock (_syncTimerItem)
                {
                    _timerItem = value;
                }
            }
        }

        public event EventHandler<BrightnessEventArgs> BrightnessEvent;

        /// <summary>
        /// Stops the timer.
        /// </summary>
        public void Dispose()
        {
            lock (_syncTimerItem)
            {
                if (_threadTimer != null)
                {
                    _threadTimer.Dispose();
                    _threadTimer = null;
                }
            }
        }

        private void ThreadTimerTick(object state)
        {
            lock (_syncTimerItem)
            {
                BrightnessTimerItem item = _timerItem;
                if (item == null || item.Enabled == false)
                {
                    return;
                }
                DateTime now = DateTime.Now;
                // The item is switched once per second at most.
                if (_dtComparer.CompareDate(item.LastTimerAction, now) == 0 &&
                    _dtComparer.CompareTime(item.LastTimerAction, now) == 0)
                {
                    return;
                }
                if (_dtComparer.CompareTime(item.DimmedTime, now) == 0)
                {
                    item.LastTimerAction = now;
                    OnBrightness(new BrightnessEventArgs(item.DimmedBrightness));
                }
                else if (_dtComparer.CompareTime(item.LightedTime, now) == 0)
                {
                    item.LastTimerAction = now;
                    OnBrightness(new BrightnessEventArgs(item.LightedBrightness));
                }
            }
        }

        protected virtual void OnBrightness(BrightnessEventArgs args)
        {
            EventHandler<BrightnessEventArgs> handler = this.BrightnessEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
