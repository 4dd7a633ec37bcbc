using System;
using System.Collections.Generic;
using System.Linq;
using DispManager.Components.Helper;
using System.Threading;

namespace DispManager.Components.OnlineTextTimer
{
    /// <summary>
    /// TextTimer class contains all TextTimerItem items and starts the Timer
    /// checks every 100 milliseconds if one of the items is due to run
    /// </summary>
    public class TextTimer : IDisposable, ITextTimer
    {
        /// <summary>
        /// _disposed indicates if the object has already been disposed
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// _threadTimer stores the reference to System.Threading.Timer
        /// </summary>
        private System.Threading.Timer _threadTimer = null;

        /// <summary>
        /// _dtComparer stores an instance of DateTimeComparer
        /// </summary>
        private DateTimeComparer _dtComparer = new DateTimeComparer();

        /// <summary>
        /// Sync-Object for _timerItems
        /// </summary>
        private object _syncTimerItems = new object();

        /// <summary>
        /// _timerItems stores the TextTimerItems
        /// </summary>
        private List<TextTimerItem> _timerItems = new List<TextTimerItem>();


        /// <summary>
        /// Initializes a new instance of the TextTimer class
        /// </summary>
        public TextTimer()
        {
            this.TimerItems = new List<TextTimerItem>();
        }

        /// <summary>
        /// Gets or sets the TextTimerItems
        /// </summary>
        public List<TextTimerItem> TimerItems
        {
            get
            {
                // Only the reference swap is locked. Callers that change the returned list must
                // hold no lock, so their changes can race with the tick.
                lock (_syncTimerItems)
                {
                    return this._timerItems;
                }
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("TimerItems");
                }
                lock (_syncTimerItems)
                {
                    this._timerItems = value;
                }
            }
        }

        /// <summary>
        /// Overrides IDisposable Dispose()
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the object
        /// </summary>
        /// <param name="disposing">Indicates if the it is called from the destructor or IDisposable</param>
        private void Dispose(bool disposing)
        {
            if (this._disposed == false)
            {
                // The _disposed flag is set only on the disposing path, and the disposing path is
                // the only one ever called.
                if (disposing == true)
                {
                    if (this._threadTimer != null)
                    {
                        this._threadTimer.Dispose();
                    }
                    this._threadTimer = null;
                    this._disposed = true;
                }
            }
        }

        #region public methods

        /// <summary>
        /// Start the System.Threading.Timer
        /// First tick is after 0 msecs second tick is after 100 msecs
        /// </summary>
        public void Start()
        {
            if (this._threadTimer == null)
            {
                this._disposed = false;
                this._threadTimer = new System.Threading.Timer(
                    new TimerCallback(this.ThreadTimerTick));

                // The first tick fires at once, then every 100 ms. A second Start call is ignored
                // while the timer exists.
                this._threadTimer.Change(0, 100);
            }
        }

        /// <summary>
        /// Stop disposes the timer. A later Start creates a new timer because _threadTimer is null
        /// again.
        /// </summary>
        public void Stop()
        {
            this.Dispose();
        }
        #endregion

        #region Events

        public event EventHandler<ShowTextEventArgs> ShowTextEvent;

        /// <summary>
        /// Method is called when System.Threading.Timer Tick event is called
        /// Events for the TextTimerItems are called in this method
        /// </summary>
        /// <param name="state">Not used</param>
        private void ThreadTimerTick(object state)
        {
            // Ticks run on thread pool threads, and the lock keeps overlapping ticks from touching
            // the list at the same time. The ShowTextEvent handlers run inside this lock.
            lock (_syncTimerItems)
            {
                try
                {
                    DateTime _now = DateTime.Now;
                    for (int i = 0; i < this.TimerItems.Count; i++)
                    {
                        TextTimerItem _timerItem = this.TimerItems[i];
                        if (this.IsItemDue(_timerItem, _now) == true)
                        {
                            // LastTimerAction is set before the event is raised, so later ticks in
                            // the same second see the item as already run.
                            _timerItem.LastTimerAction = _now;

                            ShowTextEventArgs _showTextEventArgs = new ShowTextEventArgs(_timerItem);
                            this.OnShowText(_showTextEventArgs);

                            if (this.RemoveTimerItem(_timerItem) == true)
                            {
                                // A removed item shifts the next one into slot i, so i is
                                // decremented to avoid skipping it.
                                i--;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceError(e.ToString());
                }
            }
        }

        /// <summary>
        /// Checks if the TextTimerItem is overdue
        /// </summary>
        /// <param name="item">The TextTimer item to check</param>
        /// <param name="now">The current time</param>
        /// <returns>True if Item is overdue else false</returns>
        private bool IsItemDue(TextTimerItem item, DateTime now)
        {
            // Check if the item has been executed already
            if (this._dtComparer.CompareDate(item.LastTimerAction, now) == 0 &&
                this._dtComparer.CompareTime(item.LastTimerAction, now) == 0)
            {
                return false; // Displaytext has already been displayed. Just return false.
            }
            if (item.DateOption == DateOpt.Daily)
            {
                return (this._dtComparer.CompareTime(item.Time, now) == 0);
            }
            else if (item.DateOption == DateOpt.Date)
            {
                return (this._dtComparer.CompareTime(item.Time, now) == 0 &&
                        this._dtComparer.CompareDate(item.Date, now) == 0);
            }
            else if (item.DateOption == DateOpt.DayOfWeek)
            {
                return (now.DayOfWeek == item.DayOfWeek &&
                        this._dtComparer.CompareTime(item.Time, now) == 0);
            }

            return false;
        }

        /// <summary>
        /// Removes the given TextTimerItem from the Collection
        /// </summary>
        /// <param name="item">The TextTimerItem to remove</param>
        /// <returns>True if item has been removed else false</returns>
        private bool RemoveTimerItem(TextTimerItem item)
        {
            // Daily and day-of-week items stay in the list and fire again. A single-date item is
            // removed after it fires once.
            if (item.DateOption != DateOpt.Date)
            {
                return false; // Only Single Date items will be removed after execution
            }
            this.TimerItems.Remove(item);

            return true;
        }

        /// <summary>
        /// The method raises the ShowTextEvent
        /// </summary>
        /// <param name="args">ShowTextEventArgs</param>
        protected virtual void OnShowText(ShowTextEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException();
            }
            EventHandler<ShowTextEventArgs> _handler = this.ShowTextEvent;
            if (_handler != null)
            {
                _handler(this, args);
            }
        }
        #endregion
    }
}
