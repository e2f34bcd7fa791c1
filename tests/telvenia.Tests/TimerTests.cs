/*
 * Tests exercise the timer classes and the abortable sleep against real time, so every timing
 * check allows a margin. TickTimer events are raised off the test thread, so they are collected
 * into a locked list and read back as snapshots. TimerOnce tests cover several cases: starting
 * while already running, restarting to move the deadline, a completion callback that replaces the
 * event, and aborts by Stop or Dispose. One test installs its own SynchronizationContext so it can
 * act between the end of the wait and the delivery of the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using telvenia.util;
using Xunit;

namespace telvenia.Tests
{
    public class TimerTests
    {
        /// <summary>
        /// Polls the condition every 10 ms until it holds or the limit passes, then asserts it once
        /// more, so a timeout fails the test instead of returning silently.
        /// </summary>
        static void WaitFor(Func<bool> cond, int ms = 5000)
        {
            var sw = Stopwatch.StartNew();
            while (!cond() && sw.ElapsedMilliseconds < ms) Thread.Sleep(10);
            Assert.True(cond());
        }

        /// <summary>
        /// Each event is appended under a lock on the list, because the timer raises Elapsed on
        /// another thread while the test reads the list.
        /// </summary>
        static List<TimerEventArgs> Record(TickTimer t)
        {
            var list = new List<TimerEventArgs>();
            t.Elapsed += (s, e) => { lock (list) list.Add(e); };
            return list;
        }

        /// <summary>
        /// Copies under the same lock, so the assertions work on a stable array while events keep
        /// arriving.
        /// </summary>
        static TimerEventArgs[] Snap(List<TimerEventArgs> list) { lock (list) return list.ToArray(); }

        [Fact]
        public void TickTimerCountsDown()
        {
            var t = new TickTimer { Interval = 100 };
            var ev = Record(t);
            // With a 100 ms interval and 550 ticks, about five Running events are expected,
            // followed by one final Stopped event.
            t.StartCountingDown(550);
            Assert.Equal(TimerRunState.Running, t.RunState);
            // RunState returns to None once the countdown ends, and the Stopped event has been
            // recorded by then.
            WaitFor(() => t.RunState == TimerRunState.None);
            TimerEventArgs[] snapshot = Snap(ev);
            TimerEventArgs last = snapshot.Last();
            Assert.Equal(TimerRunState.Stopped, last.RunState);
            Assert.Equal(0, last.RestTicks);
            Assert.Equal(550, last.TotalTicks);
            Assert.True(last.ElapsedTicks >= 550);
            TimerEventArgs[] ticks = snapshot.Take(snapshot.Length - 1).ToArray();
            // The range 3 to 6 leaves room for scheduler jitter around the expected five ticks.
            Assert.InRange(ticks.Length, 3, 6);
            Assert.All(ticks, a => Assert.Equal(TimerRunState.Running, a.RunState));
            // Each tick must report fewer remaining ticks than the one before it.
            for (int i = 1; i < ticks.Length; i++) Assert.True(ticks[i].RestTicks < ticks[i - 1].RestTicks);
        }

        [Fact]
        public void TickTimerPauseContinueResetStop()
        {
            var t = new TickTimer { Interval = 100 };
            var ev = Record(t);
            t.Start();
            t.Start();   // ignored while running
            // Two events at a 100 ms interval mean at least about 200 ms have been counted before
            // the pause.
            WaitFor(() => Snap(ev).Length >= 2);
            t.Pause();
            WaitFor(() => Snap(ev).Any(a => a.RunState == TimerRunState.Paused));
            // The timer stays paused for 400 ms. This wait is what lets the next check prove that
            // paused time is left out.
            Thread.Sleep(400);
            int n = Snap(ev).Length;
            Assert.Equal(1, Snap(ev).Count(a => a.RunState == TimerRunState.Paused));   // one event while paused
            t.Continue();
            WaitFor(() => Snap(ev).Length > n);
            // Without the pause excluded, the first event after Continue would report at least 600
            // ms.
            Assert.InRange(Snap(ev)[n].ElapsedTicks, 200, 550);   // paused time is not counted
            t.ResetTimer();
            n = Snap(ev).Length;
            WaitFor(() => Snap(ev).Length > n);
            // The upper bound of 350 allows for a late first tick after the reset.
            Assert.InRange(Snap(ev)[n].ElapsedTicks, 100, 350);   // counting starts again
            t.Stop();
            WaitFor(() => t.RunState == TimerRunState.None);
            Assert.Equal(TimerRunState.Stopped, Snap(ev).Last().RunState);
            t.StartCountingDown(100);   // a stopped timer starts again
            WaitFor(() => Snap(ev).Last().TotalTicks == 100 && t.RunState == TimerRunState.None);
        }

        [Fact]
        public void TimerOnceFiresOnceAfterTheDelay()
        {
            using (var fired = new ManualResetEventSlim())
            {
                // Interval is not set here, so Start(200) supplies the delay itself.
                var t = new TimerOnce();
                int count = 0;
                var sw = Stopwatch.StartNew();
                t.Elapsed += (s, e) => { Interlocked.Increment(ref count); fired.Set(); };
                t.Start(200);
                Assert.True(t.IsRunning);
                // If this call were honoured, the event would fire after about 10 ms and the 200
                // ms check below would fail.
                t.Start(10);   // ignored while running
                Assert.True(fired.Wait(5000));
                Assert.True(sw.ElapsedMilliseconds >= 200);
                // The extra 200 ms gives a second firing time to show up before the count is
                // checked.
                Thread.Sleep(200);
                Assert.Equal(1, count);
                Assert.False(t.IsRunning);
            }
        }

        [Fact]
        public void TimerOnceRestartMovesTheDeadlineAndCallbackReplacesEvent()
        {
            var t = new TimerOnce();
            int events = 0;
            t.Elapsed += (s, e) => Interlocked.Increment(ref events);
            long at = 0;
            var sw = Stopwatch.StartNew();
            // The callback records the time at which it ran. Elapsed must not fire, because a
            // supplied callback takes its place.
            t.Start(300, () => Interlocked.Exchange(ref at, sw.ElapsedMilliseconds));
            Thread.Sleep(200);
            // The restart comes 200 ms into a 300 ms run and sets a full new 300 ms deadline, so
            // firing is expected near 500 ms. The test accepts 450 or later for slack.
            t.Restart();
            WaitFor(() => Interlocked.Read(ref at) > 0);
            Assert.True(at >= 450);
            Assert.Equal(0, events);
        }

        [Fact]
        public void TimerOnceStopAbortsAndTheTimerStartsAgain()
        {
            // Interval 100 is the delay used by the argument-less Start() and Restart() calls
            // below.
            var t = new TimerOnce { Interval = 100 };
            int elapsed = 0, aborted = 0;
            t.Elapsed += (s, e) => Interlocked.Increment(ref elapsed);
            t.TimerAborted += (s, e) => Interlocked.Increment(ref aborted);
            t.Start(5000);
            // The stop comes long before the 5000 ms delay ends, so only TimerAborted may fire.
            t.Stop();
            WaitFor(() => aborted == 1, 2000);
            t.Start();
            WaitFor(() => elapsed == 1);
            t.Restart();   // not running: starts again
            WaitFor(() => elapsed == 2);
            Assert.Equal(1, aborted);
            t.Start(5000);
            t.Restart();
            t.Stop();   // a stop right after a restart is kept
            WaitFor(() => aborted == 2, 2000);
            Assert.False(t.IsRunning);
            t.Start(5000);
            t.Restart();
            t.Dispose();   // so is a dispose
            WaitFor(() => aborted == 3, 2000);
            // None of the three aborted 5000 ms runs may raise Elapsed, so the count stays at the
            // two normal completions.
            Assert.Equal(2, elapsed);
        }

        /// <summary>Holds the BackgroundWorker's completion until the test runs it.</summary>
        sealed class Held : SynchronizationContext
        {
            /// <summary>
            /// Each callback posted to this context is queued instead of run, and RunNext executes
            /// one of them on the test thread.
            /// </summary>
            public readonly System.Collections.Concurrent.BlockingCollection<Action> Posts = new System.Collections.Concurrent.BlockingCollection<Action>();
            public override void Post(SendOrPostCallback d, object state) { Posts.Add(() => d(state)); }
            public void RunNext() { Action a; Assert.True(Posts.TryTake(out a, 5000)); a(); }
        }

        [Fact]
        public void TimerOnceStopOrRestartAfterTheWaitEndedIsNotLost()
        {
            var old = SynchronizationContext.Current;
            var held = new Held();
            // TimerOnce posts its completion to this context, so the test can call Stop or Restart
            // after the wait is over but before the result is handled. The original context is
            // restored in finally.
            SynchronizationContext.SetSynchronizationContext(held);
            try
            {
                var t = new TimerOnce();   // Interval keeps its 1000 ms default
                int elapsed = 0, aborted = 0;
                t.Elapsed += (s, e) => elapsed++;
                t.TimerAborted += (s, e) => aborted++;
                t.Start(100);
                // A queued post means the 100 ms wait has already finished.
                SpinWait.SpinUntil(() => held.Posts.Count > 0, 5000);   // the wait is over
                t.Stop();
                // Running the held completion must honour the earlier Stop: it counts as an abort
                // and not as an elapse.
                held.RunNext();
                Assert.False(t.IsRunning);
                Assert.Equal(new[] { 1, 0 }, new[] { aborted, elapsed });
                t.Start(100);
                SpinWait.SpinUntil(() => held.Posts.Count > 0, 5000);
                t.Restart();
                // The earlier Restart means this held completion starts a new wait instead of
                // raising Elapsed.
                held.RunNext();
                var sw = Stopwatch.StartNew();
                Assert.True(t.IsRunning);   // runs again instead of firing now
                Assert.Equal(0, elapsed);
                SpinWait.SpinUntil(() => held.Posts.Count > 0, 5000);
                // The range 90 to 700 shows the new wait reused the run's 100 ms and not the 1000
                // ms default.
                Assert.InRange(sw.ElapsedMilliseconds, 90, 700);   // the run's 100 ms, not Interval
                held.RunNext();
                Assert.Equal(new[] { 1, 1 }, new[] { aborted, elapsed });
            }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
        }

        [Fact]
        public void SleepWaitsAndCanBeAborted()
        {
            var sw = Stopwatch.StartNew();
            // The bound of 250 ms leaves room for timer resolution on a 300 ms request.
            TimeAssist.Sleep(300);
            Assert.True(sw.ElapsedMilliseconds >= 250);
            sw.Restart();
            // A zero-length sleep must return at once.
            TimeAssist.Sleep(0);
            var abort = new Thread(() => { Thread.Sleep(200); TimeAssist.AbortSleep(); });
            abort.Start();
            // The other thread calls AbortSleep after about 200 ms. The 3000 ms bound shows this
            // 5000 ms sleep ended early.
            TimeAssist.Sleep(5000);
            abort.Join();
            Assert.True(sw.ElapsedMilliseconds < 3000);
        }
    }
}
