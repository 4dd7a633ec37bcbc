/*
 * Polls a list of FileTimerItem entries every 100 ms on a thread-pool timer and raises
 * ItemDueEvent for each enabled, idle item whose Period has passed since its LastCheck. The tick
 * and the TimerItems accessors share _syncTimerItems, so the event handlers run on the pool thread
 * while that lock is held. Start creates the timer only once, Enable pauses or resumes it without
 * disposing it, and Stop disposes it so that a later Start builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using DispManager.Components.Helper;

namespace DispManager.Components.DataFileTimer
{
    public class FileTimer : IFileTimer
    {
        Timer _threadTimer;

        /// <summary>
        /// The setter replaces this list reference as a whole under _syncTimerItems, and the tick
        /// reads it under the same lock.
        /// </summary>
        List<FileTimerItem> _timerItems = new List<FileTimerItem>();
        object _syncTimerItems = new object();

        public FileTimer()
        {
        }

        public List<FileTimerItem> TimerItems
        {
            get
            {
                lock (_syncTimerItems)
                {
                    return _timerItems;
                }
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("TimerItems");

                lock (_syncTimerItems)
                {
                    _timerItems = value;
                }
            }
        }

        public void Start()
        {
            if (_threadTimer == null)
            {
                _threadTimer = new Timer(ThreadTimerTick);
                // The first tick fires at once, and later ticks follow every 100 ms.
                _threadTimer.Change(0, 100);
            }
        }

        public void Stop()
        {
            if (_threadTimer != null)
            {
                _threadTimer.Dispose();
                _threadTimer = null;
            }
        }

        public void Enable(bool enable)
        {
            if (_threadTimer != null)
            {
                // A due time of -1 halts callbacks but keeps the timer, and enabling again fires a
                // tick at once.
                if (enable)
                    _threadTimer.Change(0, 100);
                else
                    _threadTimer.Change(-1, 100);
            }
        }

        void ThreadTimerTick(object state)
        {
            // Monitor locks are re-entrant, so reading TimerItems inside this lock does not block
            // the tick itself.
            lock (_syncTimerItems)
            {
                try
                {                                    
                    DateTime now = DateTime.Now;
                    // Count is read again on each pass, and an exception from any handler ends the
                    // rest of this tick's items; the catch traces it.
                    for (int i = 0; i < TimerItems.Count; i++)
                    {
                        FileTimerItem item = TimerItems[i];
                        // Items flagged InProcess are skipped, so an item is not raised again
                        // while that flag is set.
                        if (item.Enabled && !item.InProcess && IsItemDue(item, now))
                        {
                            // The next due time counts from this tick and not from the old due
                            // time; with a 1 s Period, due at 10:00:01.000 and seen at
                            // 10:00:01.050, the next due time is 10:00:02.050.
                            item.LastCheck = now;

                            FileTimerEventArgs args = new FileTimerEventArgs(item);
                            OnItemDue(args);
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
        }

        bool IsItemDue(FileTimerItem item, DateTime now)
        {
            // Due when now reaches LastCheck + Period, date included. With Period 10 s and
            // LastCheck 23:59:55, the item is due from 00:00:05 of the next day.
            DateTime due = item.LastCheck + item.Period;
            if (now >= due)
                return true;
            return false;
        }

        public event EventHandler<FileTimerEventArgs> ItemDueEvent;
        protected virtual void OnItemDue(FileTimerEventArgs args)
        {
            if (args == null)
                throw new ArgumentNullException("args");

            // A local copy of the delegate stays callable even if the last subscriber leaves
            // between the null check and the call.
            EventHandler<FileTimerEventArgs> handler = ItemDueEvent;
            if (handler != null)
                handler(this, args);
        }
    }
}
