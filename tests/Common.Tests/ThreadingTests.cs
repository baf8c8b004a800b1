/*
 * Exercises two threading helpers with real threads and short sleeps. One is a SmartThreadPool,
 * whose IWorkItemResult handles give results, exceptions, timeouts and cancellation. The other is
 * a PeriodicActionExecutor, which repeats attached actions at an interval. Counters written on
 * pool threads are shared through Interlocked and Volatile, and every wait is bounded by the
 * five-second Wait so that a hang fails a test instead of blocking it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using TelneLor.Server.Common.Actions;
using TelneLor.Server.Common.Threading;
using Xunit;

namespace TelneLor.Server.Common.Tests
{
    public class SmartThreadPoolTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        [Fact]
        public void QueuedWorkItems_RunOnAtMostMaxThreadsAndGiveTheirResults()
        {
            int running = 0, mostRunning = 0;
            var idle = new ManualResetEventSlim();
            // The peak concurrency is checked against the second constructor argument, 2.
            using (var pool = new SmartThreadPool(1000, 2, 0))
            {
                pool.OnIdle += group => idle.Set();
                // Items queued before Start wait for it.
                IWorkItemResult[] results = Enumerable.Range(1, 6).Select(i => pool.QueueWorkItem(state =>
                {
                    int now = Interlocked.Increment(ref running);
                    int seen;
                    // Raises mostRunning to now unless it already holds as much. The
                    // compare-exchange succeeds only if no other item changed mostRunning since it
                    // was read; otherwise the loop reads it again.
                    while (now > (seen = mostRunning) && Interlocked.CompareExchange(ref mostRunning, now, seen) != seen)
                    {
                    }
                    // Holding each item for 20 ms lets items overlap, so the peak can reach the
                    // thread limit.
                    Thread.Sleep(20);
                    Interlocked.Decrement(ref running);
                    return (int)state * 10;
                }, i)).ToArray();
                // Before Start nothing runs, so a 50 ms wait for the first result times out.
                Assert.Throws<WorkItemTimeoutException>(() => results[0].GetResult(50, false));
                pool.Start();
                // Results come back in queue order whatever order the items finish in. Item i
                // returns i * 10, so item 3 gives 30.
                Assert.Equal(new object[] { 10, 20, 30, 40, 50, 60 }, results.Select(r => r.GetResult(Wait, false)).ToArray());
                Assert.True(idle.Wait(Wait));
                // Exactly 2 shows that both threads ran items at once and a third never did.
                Assert.Equal(2, mostRunning);
            }
        }

        [Fact]
        public void GetResult_ReportsTheCallbacksExceptionAndATimeout()
        {
            using (var pool = new SmartThreadPool(1000, 1, 0))
            using (var release = new ManualResetEventSlim())
            {
                pool.Start();
                IWorkItemResult failing = pool.QueueWorkItem(state => { throw new InvalidOperationException("boom"); }, null);
                var error = Assert.Throws<WorkItemException>(() => failing.GetResult(Wait, false));
                Assert.IsType<InvalidOperationException>(error.InnerException);
                Exception e;
                // The overload with an out parameter does not throw: it returns null and hands
                // back the callback's own exception.
                Assert.Null(failing.GetResult(Wait, false, out e));
                Assert.Equal("boom", e.Message);

                IWorkItemResult blocked = pool.QueueWorkItem(state => release.Wait(Wait), null);
                Assert.Throws<WorkItemTimeoutException>(() => blocked.GetResult(50, false));
                release.Set();
                // The result is release.Wait's return value, which is true once release is set
                // within the five seconds.
                Assert.Equal(true, blocked.GetResult(Wait, false));
            }
        }

        [Fact]
        public void Cancel_StopsOnlyAnItemStillQueued_AndShutdownCancelsTheQueue()
        {
            int ran = 0;
            using (var started = new ManualResetEventSlim())
            using (var release = new ManualResetEventSlim())
            {
                var pool = new SmartThreadPool(1000, 1, 0);
                pool.Start();
                IWorkItemResult running = pool.QueueWorkItem(state => { started.Set(); release.Wait(Wait); return null; }, null);
                IWorkItemResult canceled = pool.QueueWorkItem(state => Interlocked.Increment(ref ran), null);
                IWorkItemResult pending = pool.QueueWorkItem(state => Interlocked.Increment(ref ran), null);
                // Waiting for started makes sure the single thread has taken the first item, so
                // the other two are still queued when they are cancelled.
                Assert.True(started.Wait(Wait));

                Assert.False(running.Cancel());
                Assert.True(canceled.Cancel());
                Assert.Throws<WorkItemCancelException>(() => canceled.GetResult(Wait, false));

                // Shutdown runs on its own thread because it waits for the running item, which
                // stays blocked until release is set below.
                var shutdown = new Thread(() => pool.Shutdown(false, Wait));
                shutdown.Start();
                Assert.True(SpinWait.SpinUntil(() => pending.IsCanceled, Wait));
                release.Set();
                Assert.True(shutdown.Join(Wait));
                Assert.True(running.IsCompleted);
                // Neither queued item ever ran: one was cancelled directly and the other by the
                // shutdown.
                Assert.Equal(0, ran);
                Assert.Throws<ObjectDisposedException>(() => pool.QueueWorkItem(state => null, null));
            }
        }
    }

    public class PeriodicActionExecutorTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        [Fact]
        public void AttachedAction_RepeatsWithItsIdUntilDetached()
        {
            var runs = new BlockingCollection<string>();
            using (var executor = new PeriodicActionExecutor(TimeSpan.FromMilliseconds(30), CancellationToken.None, new SWLogger()))
            {
                executor.Start();
                executor.AttachAction("check", runs.Add, null);
                for (int i = 0; i < 3; i++)
                {
                    Assert.True(runs.TryTake(out string id, Wait));
                    Assert.Equal("check", id);
                }
                executor.DetachAction("check");
                // The pause lets a run already under way at detach time finish before the queue is
                // drained. After the second pause, no new run may have arrived.
                Thread.Sleep(200);
                while (runs.TryTake(out string _))
                {
                }
                Thread.Sleep(150);
                Assert.Empty(runs);
            }
        }

        [Fact]
        public void PredicateFalse_EndsTheRepeats()
        {
            int runs = 0, asked = 0;
            using (var executor = new PeriodicActionExecutor(TimeSpan.FromMilliseconds(20), CancellationToken.None, new SWLogger()))
            {
                executor.Start();
                // The predicate is true on its first call (1 < 2) and false on its second (2 < 2).
                // The test expects exactly two runs and two calls, and nothing more in the
                // following 150 ms.
                executor.AttachAction("once", id => Interlocked.Increment(ref runs), id => Interlocked.Increment(ref asked) < 2);
                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref runs) == 2, Wait));
                Thread.Sleep(150);
                Assert.Equal(2, asked);
                Assert.Equal(2, runs);
            }
        }

        [Fact]
        public void NothingRunsUntilTheIntervalIsPositive_AndNothingAfterCancel()
        {
            int runs = 0;
            using (var cancellation = new CancellationTokenSource())
            using (var executor = new PeriodicActionExecutor(cancellation.Token, new SWLogger()))
            {
                executor.Start();
                // Built without an interval, the executor runs nothing during 150 ms until
                // IntervalBetweenExecutions is given a positive value.
                executor.AttachAction("a", id => Interlocked.Increment(ref runs), null);
                Thread.Sleep(150);
                Assert.Equal(0, runs);

                executor.IntervalBetweenExecutions = TimeSpan.FromMilliseconds(20);
                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref runs) >= 2, Wait));

                cancellation.Cancel();
                // The first pause lets a run started before the cancel finish, so afterCancel
                // counts it. The second pause shows that no run follows.
                Thread.Sleep(100);
                int afterCancel = runs;
                Thread.Sleep(150);
                Assert.Equal(afterCancel, runs);
            }
        }
    }
}
