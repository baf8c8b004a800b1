/*
 * Runs Double through ObservationManager.InvokeBulk once per value and steers it with a semaphore.
 * Each call blocks on gate until the test releases a permit, so the test decides how far the task
 * has got when it reads progress or cancels. callCount rises after each released call, and
 * WaitForResult waits for the expected count before collecting the ticket's result. The
 * constructor resets both static fields for every test, which holds only because the assembly
 * disables parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Csla;
using TelneLor.Server.BusinessObjects.Observables;
using Xunit;

namespace TelneLor.Server.BusinessObjects.Tests
{
    /// <summary>
    /// A bulk call run on the server as an observed task: progress while it runs, its results,
    /// and a cancel that stops it after the running call.
    /// </summary>
    public class ObservationManagerTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        private static SemaphoreSlim gate;
        private static int callCount;

        public ObservationManagerTests()
        {
            TestDatabase.EnsureCreated();
            ApplicationContext.DataPortalProxy = "Local";
            TestIdentity.SignIn("admin", true);
            gate = new SemaphoreSlim(0);
            callCount = 0;
        }

        /// <summary>
        /// The observed server method: each call waits until the test lets it go.
        /// </summary>
        public static int Double(int value)
        {
            // If no permit arrives within the timeout, the assertion fails inside the server call
            // instead of hanging the run.
            Assert.True(gate.Wait(Timeout));
            Interlocked.Increment(ref callCount);
            return value * 2;
        }

        private static ObservationTicket<IEnumerable<int>> InvokeDouble(params int[] values)
        {
            // The results 2, 4, 6 for values 1, 2, 3 show that each array in the second argument
            // supplies one call's parameters.
            return ObservationManager.InvokeBulk(() => Double(0), values.Select(v => new object[] { v }).ToArray());
        }

        private static void WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < Timeout, "timed out");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Waits for the ticket's result once every expected call is made.
        /// </summary>
        private static IEnumerable<int> WaitForResult(ObservationTicket<IEnumerable<int>> ticket, int calls, Action<ObservationStatus> onUpdate = null)
        {
            // Waits for the count first, then pauses so the task has time to pass the last call
            // before the ticket is polled.
            WaitUntil(() => Volatile.Read(ref callCount) == calls);
            Thread.Sleep(300);
            ticket.UpdateInterval = TimeSpan.FromMilliseconds(20);
            ticket.UpdateLoopDelegate = onUpdate;
            // Waiting on a separate task lets a stuck wait fail the test after the timeout instead
            // of blocking it forever.
            var waiting = Task.Run(() => ticket.WaitForResult());
            Assert.True(waiting.Wait(Timeout), "no result");
            return waiting.Result;
        }

        [Fact]
        public void ReportsProgressUntilTheResults()
        {
            var ticket = InvokeDouble(1, 2, 3);
            // A single permit lets only the first of the three calls finish.
            gate.Release();

            ObservationStatus status = null;
            WaitUntil(() => (status = ObservationManager.Observe(ticket.ID)).CurrentIteration == 1);
            Assert.Equal(ObservationStatus.ExecutionState.Running, status.State);
            Assert.Equal(3, status.TotalIterations);
            // One of three iterations done is 33.3 percent, reported as the whole number 33.
            Assert.Equal(33, status.Percentage);

            gate.Release(2);
            var percentages = new List<int>();
            var result = WaitForResult(ticket, 3, s => percentages.Add(s.Percentage));

            Assert.Equal(new[] { 2, 4, 6 }, result);
            Assert.False(ticket.IsCanceled);
            // The last update seen while waiting reports the finished task at 100.
            Assert.Equal(100, percentages.Last());
        }

        [Fact]
        public void CancelStopsAfterTheRunningCall()
        {
            var ticket = InvokeDouble(1, 2, 3);
            // The cancel comes while the first call is held at the gate; three permits would let
            // every call through, so a lone result of 2 shows the later calls never started.
            ObservationManager.Cancel(ticket.ID);
            gate.Release(3);

            var result = WaitForResult(ticket, 1);

            Assert.True(ticket.IsCanceled);
            Assert.Equal(new[] { 2 }, result);
            // The pause gives any later call time to raise the count before it is checked.
            Thread.Sleep(100);
            Assert.Equal(1, Volatile.Read(ref callCount));
        }
    }
}
