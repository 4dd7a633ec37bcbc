/*
 * Tests that drive the real timers against the wall clock. Each picks a whole-second time a few
 * seconds ahead and waits for events with timeouts. UiThread runs a WPF Dispatcher on a background
 * thread, so FileTimerHandler gets a DispatcherObject owner and a test can check which thread
 * raised Updated. CreateFileTimer builds a FileTimer with two items on the same file and a handler
 * created for Hall.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using DispManager.Components.DataFileTimer;
using DispManager.Components.DisplayBrightnessTimer;
using DispManager.Components.ExternalData;
using DispManager.Components.OnlineTextTimer;
using DispManager.Components.Storage;
using Xunit;

namespace DispManager.Tests.Components
{
    public class TimerTests
    {
        /// <summary>
        /// A whole second at least two seconds ahead, so "before" and "at" can be told apart.
        /// </summary>
        private static DateTime NextSecond(int seconds)
        {
            DateTime now = DateTime.Now.AddSeconds(seconds);
            // Drops the fraction of a second. For example, 10:00:00.700 plus 2 s is 10:00:02.700,
            // truncated to 10:00:02, which is 1.3 s ahead.
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }

        [Fact]
        public void TextTimerShowsASingleDateTextAtItsTimeOnly()
        {
            DateTime due = NextSecond(2);
            var info = new DisplayInfo { Name = "Hall" };
            // The same time serves as date, time and weekday of a single-date item.
            var item = new TextTimerItem("news.sdt", due, due, info, DateOpt.Date, due.DayOfWeek);
            var shown = new List<DateTime>();
            ShowTextEventArgs args = null;
            var done = new ManualResetEvent(false);
            using (var timer = new TextTimer())
            {
                timer.TimerItems = new List<TextTimerItem> { item };
                timer.ShowTextEvent += (s, e) =>
                {
                    args = e;
                    shown.Add(DateTime.Now);
                    done.Set();
                };
                timer.Start();
                Assert.True(done.WaitOne(5000));
                // Waiting 1.2 s more crosses the next second, so a second firing would show up in
                // shown.
                Thread.Sleep(1200);
                // A single date item is shown once and then removed.
                Assert.Single(shown);
                // The event must not come before the due time.
                Assert.True(shown[0] >= due);
                Assert.Same(item, args.Item);
                Assert.Equal("news.sdt", args.TextFile);
                Assert.Empty(timer.TimerItems);
            }
        }

        [Fact]
        public void BrightnessTimerSwitchesAtTheDimmedAndLightedTimes()
        {
            DateTime dimmed = NextSecond(2);
            // The lighted time is one second after the dimmed time.
            DateTime lighted = dimmed.AddSeconds(1);
            var values = new List<int>();
            var done = new ManualResetEvent(false);
            using (var timer = new BrightnessTimer())
            {
                timer.BrightnessEvent += (s, e) =>
                {
                    values.Add(e.Brightness);
                    if (values.Count == 2)
                        done.Set();
                };
                timer.TimerItem = new BrightnessTimerItem(dimmed, lighted, 0, 1, false);
                // Waits past the dimmed time of the disabled item.
                Thread.Sleep(2500);
                // A disabled item switches nothing.
                Assert.Empty(values);

                // Recomputed because the first times have already passed.
                dimmed = NextSecond(2);
                timer.TimerItem = new BrightnessTimerItem(dimmed, dimmed.AddSeconds(1), 0, 1, true);
                Assert.True(done.WaitOne(5000));
                // The dimmed value 0 comes first and the lighted value 1 second, in time order.
                Assert.Equal(new List<int> { 0, 1 }, values);
            }
        }

        /// <summary>
        /// A thread running a dispatcher, with a DispatcherObject of it (the display).
        /// </summary>
        private sealed class UiThread : IDisposable
        {
            /// <summary>
            /// A DispatcherObject binds to the dispatcher of the thread that creates it, so Owner
            /// belongs to the UI thread.
            /// </summary>
            private class Display : DispatcherObject
            {
            }

            private Dispatcher _dispatcher;
            public DispatcherObject Owner { get; private set; }

            public UiThread()
            {
                // The constructor blocks until the thread has set _dispatcher and Owner, so both
                // are usable when it returns.
                var ready = new ManualResetEvent(false);
                var thread = new Thread(() =>
                {
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    Owner = new Display();
                    ready.Set();
                    // Blocks the thread processing dispatcher work until the frames are exited.
                    Dispatcher.Run();
                });
                thread.IsBackground = true;
                thread.Start();
                ready.WaitOne();
            }

            public void Dispose()
            {
                // ExitAllFrames is static and acts on the current thread's dispatcher, so it is
                // queued to run on the UI thread, where it makes Dispatcher.Run return.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Dispatcher.ExitAllFrames));
            }
        }

        private static FileTimerItem CreateFileTimer(UiThread ui, string path, Action<FileTimerUpdateEventArgs> updated, out FileTimer timer)
        {
            // Both items watch the same path, and Other comes first in the list. The handler is
            // created for Hall, and the tests expect updates for the Hall item only.
            var item = new FileTimerItem { TargetID = "Hall", FilePath = path, Enabled = true };
            var other = new FileTimerItem { TargetID = "Other", FilePath = path, Enabled = true };
            timer = new FileTimer { TimerItems = new List<FileTimerItem> { other, item } };
            var handler = new FileTimerHandler(ui.Owner, "Hall");
            // The parser's name comes back as DataDescriptor in the update.
            handler.AddParser(new ExtDataSX502Parser("SX-String"));
            handler.FileTimer = timer;
            handler.Updated += (s, e) => updated(e);
            return item;
        }

        [Fact]
        public void FileTimerHandsTheParsedFileToItsDisplay()
        {
            // GetTempFileName creates an empty file, which is then overwritten.
            string path = Path.GetTempFileName();
            // The expected Data shows the leading and trailing line breaks removed and the inner
            // one kept.
            File.WriteAllText(path, "\r\nLine 1\r\nLine 2\r\n");
            var updates = new List<FileTimerUpdateEventArgs>();
            var done = new ManualResetEvent(false);
            FileTimer timer;
            using (var ui = new UiThread())
            {
                bool onDisplayThread = false;
                FileTimerItem item = CreateFileTimer(ui, path, e =>
                {
                    // CheckAccess is true only on the owner's dispatcher thread.
                    onDisplayThread = ui.Owner.CheckAccess();
                    // Reports successful handling back to the handler.
                    e.Result = true;
                    updates.Add(e);
                    done.Set();
                }, out timer);
                // Preset to 3 so the test can see a success reset the count to 0.
                item.ErrCount = 3;
                timer.Start();
                Assert.True(done.WaitOne(5000));
                timer.Stop();
                // A short pause after Stop lets any late second update show up in updates.
                Thread.Sleep(200);

                Assert.True(onDisplayThread);
                Assert.Single(updates);
                Assert.Equal("Line 1\r\nLine 2", updates[0].Data);
                Assert.Equal("SX-String", updates[0].DataDescriptor);
                Assert.Equal(0, item.ErrCount);
                Assert.False(item.InProcess);
            }
            File.Delete(path);
        }

        [Fact]
        public void FileTimerDoesNotRaiseAnItemDueOnTheNextDay()
        {
            FileTimer timer;
            using (var ui = new UiThread())
            {
                // The path is never read here; only ItemDueEvent is checked.
                FileTimerItem item = CreateFileTimer(ui, "none.txt", e => { }, out timer);
                // LastCheck + Period lies on the next day, at this time of day.
                item.LastCheck = DateTime.Now;
                item.Period = TimeSpan.FromDays(1);
                var raised = new List<string>();
                timer.ItemDueEvent += (s, e) => raised.Add(e.Item.TargetID);
                timer.Start();
                Thread.Sleep(500);
                timer.Stop();

                // Only Other, left with its initial LastCheck and Period, is raised; Hall is due
                // tomorrow.
                Assert.Equal(new List<string> { "Other" }, raised);
            }
        }

        [Fact]
        public void FileTimerCountsAMissingFileAsError()
        {
            // A GUID name makes sure no file exists at this path.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            int updates = 0;
            FileTimer timer;
            using (var ui = new UiThread())
            {
                FileTimerItem item = CreateFileTimer(ui, path, e => updates++, out timer);
                timer.Start();
                DateTime end = DateTime.Now.AddSeconds(5);
                // Polls every 50 ms, for at most 5 s, until an error is counted and processing has
                // ended.
                while ((item.ErrCount == 0 || item.InProcess) && DateTime.Now < end)
                    Thread.Sleep(50);
                timer.Stop();

                Assert.Equal(1, item.ErrCount);
                Assert.False(item.InProcess);
                // A missing file counts one error and never raises Updated.
                Assert.Equal(0, updates);
            }
        }
    }
}
