/*
 * Tests for the engine's timed and queued work: TimerEvent and custom events in the EventManager,
 * NTimer controls and the ThreadQueueManager. Each test gets a fresh Core from
 * EngineFixture.WithCore and advances it with the Update helper, which runs only the Core's update
 * with a chosen elapsed time and no draw. Asynchronous work is awaited with ManualResetEventSlim
 * or polling loops bounded by a timeout.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Nucleus;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class EventTests
    {
        private readonly EngineFixture fx;

        public EventTests(EngineFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Update only, no draw; elapsed time is the only time that advances.
        /// </summary>
        private static void Update(Core core, double seconds)
        {
            core.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        }

        [Fact]
        public void TimerEventsFireAfterTheirIntervalAndRemoveThemselves()
        {
            fx.WithCore(core =>
            {
                var fired = new List<string>();
                // Started, so it fires after its one-second interval.
                var once = core.EventManager.Add(new TimerEvent(1f));
                once.CallEvent.Add(t => fired.Add("once"));
                once.Start();
                var twice = core.EventManager.Add(new TimerEvent(1f, 2));
                twice.CallEvent.Add(t => fired.Add("twice " + t.Count));
                twice.Start();
                // Never started, so it must never fire.
                var idle = core.EventManager.Add(new TimerEvent(0.1f));
                idle.CallEvent.Add(t => fired.Add("idle"));
                var endless = core.EventManager.Add(new TimerEvent(1f, 0, true));
                endless.Start();

                // This first update, though a full interval long, is expected to fire nothing.
                Update(core, 1.0);
                Assert.Empty(fired);
                // Six updates of 0.6 s bring the total to 4.6 s.
                for (int i = 0; i < 6; i++) Update(core, 0.6);

                Assert.Equal(new[] { "once", "twice 0", "twice 1" }, fired);
                Assert.Equal(1, once.Count);
                Assert.Equal(2, twice.Count);
                Assert.Equal(3, endless.Count);
            });
        }

        [Fact]
        public void EventsMayRemoveThemselvesAndAddOthersWhileUpdated()
        {
            fx.WithCore(core =>
            {
                var log = new List<string>();
                // Made first because the first step adds it when it runs.
                var second = new Step(log, "second", null);
                var first = new Step(log, "first", second);
                core.EventManager.Add(first);
                // The first step removes itself and adds the second during this update; the log
                // shows the second step runs only on the next one.
                Update(core, 0.1);
                Update(core, 0.1);
                Assert.Equal(new[] { "first", "second" }, log);
                // After Clear, a further update logs nothing.
                core.EventManager.Clear();
                Update(core, 0.1);
                Assert.Equal(2, log.Count);
            });
        }

        /// <summary>
        /// An event that logs its name, removes itself and adds the next event, all from inside the
        /// manager's update.
        /// </summary>
        private class Step : EventBase
        {
            private readonly List<string> log;
            private readonly string name;
            private readonly IEvent next;

            public Step(List<string> log, string name, IEvent next)
            {
                this.log = log;
                this.name = name;
                this.next = next;
            }

            public override void Update()
            {
                log.Add(name);
                Core.Instance.EventManager.Remove(this);
                if (next != null) Core.Instance.EventManager.Add(next);
            }
        }

        [Fact]
        public void NTimerTicksEveryIntervalOfGameTimeInlineOrOnAPoolThread()
        {
            fx.WithCore(core =>
            {
                var ticks = 0;
                var timer = new NTimer { Interval = 100 };
                timer.Tick += () => ticks++;
                core.ControlManager.AddControl(timer);
                for (int i = 0; i < 10; i++) Update(core, 0.04);
                Assert.Equal(3, ticks);

                // Restarts the count: 0.08 s gives no tick, and a further 0.04 s gives one.
                timer.Reset();
                Update(core, 0.08);
                Assert.Equal(3, ticks);
                Update(core, 0.04);
                Assert.Equal(4, ticks);
                timer.Enabled = false;
                Update(core, 1);
                Assert.Equal(4, ticks);

                var thread = Thread.CurrentThread.ManagedThreadId;
                var tickThread = thread;
                using (var done = new ManualResetEventSlim())
                {
                    // AsyncEvents makes Tick run on a pool thread; the wait gives it five seconds.
                    var async = new NTimer { Interval = 10, AsyncEvents = true };
                    async.Tick += () => { tickThread = Thread.CurrentThread.ManagedThreadId; done.Set(); };
                    core.ControlManager.AddControl(async);
                    Update(core, 0.02);
                    Assert.True(done.Wait(5000));
                }
                Assert.NotEqual(thread, tickThread);
            });
        }

        [Fact]
        public void ThreadQueueStartsAsManyWaitingJobsAsItHasFreeWorkers()
        {
            fx.WithCore(core =>
            {
                // Allows three workers at once; DelayConclued is used as it stands.
                var queue = new Nucleus.ThreadQueue.ThreadQueueManager { MaxWorkersParallels = 3, DelayConclued = true };
                var started = 0;
                var release = new ManualResetEventSlim();
                for (int i = 0; i < 4; i++)
                    queue.AddWorker(o => { Interlocked.Increment(ref started); release.Wait(); }, null);
                var watch = System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    queue.Update();
                    while (Volatile.Read(ref started) < 3 && watch.ElapsedMilliseconds < 5000) Thread.Sleep(1);
                    // Gives a fourth job time to start wrongly before the count is checked.
                    Thread.Sleep(50);
                    Assert.Equal(3, Volatile.Read(ref started));
                }
                finally
                {
                    // Set in finally so the blocked jobs end even if the assertion fails.
                    release.Set();
                }
                // Keeps updating the queue until no job is left, so the waiting fourth job gets a
                // freed worker; total wait is capped at ten seconds.
                while (queue.IsWorking && watch.ElapsedMilliseconds < 10000) { queue.Update(); Thread.Sleep(1); }
                Assert.Equal(4, started);
            });
        }
    }
}
