/*
 * Tests run FlowExecutor over JournalCommand objects that append "execute X", "rollback X" and
 * "save X" entries to one shared journal, then assert on the exact order of those entries. A run
 * that succeeds executes every command, then saves each one in forward order, then runs the
 * continuation, reporting progress along the way. A failure stops the run and rolls back from the
 * failing command down to the first. Pause, Resume and Cancel are driven through ExecuteAsync, and
 * the test waits on an event that OnWorkComplete sets.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using TelneLor.Server.ConfigurationWizard.Common.Commands;
using TelneLor.Server.ConfigurationWizard.Common.Services;
using Xunit;

namespace TelneLor.Server.ConfigurationWizard.Tests
{
    /// <summary>
    /// How a flow of commands runs, stops on a failure and undoes what it did.
    /// </summary>
    public class FlowExecutorTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts with an empty
        /// journal. Within one test all commands write to it, so its order is the order of calls
        /// across commands.
        /// </summary>
        private readonly List<string> _journal = new List<string>();

        /// <summary>
        /// Builds a flow with the wizard's log and no continuation, so a successful run ends on the
        /// last "save" entry.
        /// </summary>
        private FlowExecutor Flow(params JournalCommand[] commands)
        {
            return new FlowExecutor(new List<BaseCommand>(commands), WizardDatabase.Log);
        }

        [Fact]
        public void AFailingCommandStopsTheFlowAndRollsBackFromItselfToTheFirstInReverseOrder()
        {
            // Holds whatever ReportException receives; the assertion expects its Message to be the
            // failing command's name.
            Exception reported = null;
            var flow = Flow(new JournalCommand("A", _journal), new JournalCommand("B", _journal),
                            new JournalCommand("C", _journal, fails: true), new JournalCommand("D", _journal));
            flow.ReportException = ex => reported = ex;

            flow.Execute();

            // D never runs, and C is rolled back along with the commands before it, newest first.
            Assert.Equal(new[] { "execute A", "execute B", "execute C", "rollback C", "rollback B", "rollback A" }, _journal);
            Assert.True(flow.IsCancelled);
            Assert.Equal("C", reported.Message);
        }

        [Fact]
        public void AFailingFirstCommandIsRolledBack()
        {
            // The failing command is rolled back even when no command succeeded before it.
            Flow(new JournalCommand("A", _journal, fails: true), new JournalCommand("B", _journal)).Execute();

            Assert.Equal(new[] { "execute A", "rollback A" }, _journal);
        }

        [Fact]
        public void ASuccessfulFlowSavesEveryStateThenRunsItsContinuation()
        {
            var flow = new FlowExecutor(new List<BaseCommand> { new JournalCommand("A", _journal), new JournalCommand("B", _journal) },
                                        WizardDatabase.Log, () => _journal.Add("continue"));
            var progress = new List<int>();
            flow.ReportProgress = progress.Add;

            flow.Execute();

            // No state is saved until every command has executed, and the continuation runs only
            // after the last save.
            Assert.Equal(new[] { "execute A", "execute B", "save A", "save B", "continue" }, _journal);
            // Progress reports the zero-based index of each command: 0 and 1 for two commands.
            Assert.Equal(new[] { 0, 1 }, progress);
            // For two commands plus a continuation, the count is expected to be 3.
            Assert.Equal(3, flow.ActionsCount);
            Assert.False(flow.IsCancelled);
        }

        [Fact]
        public void APausedFlowWaitsAndACancelledOneRollsBackFromTheCommandItStoppedAt()
        {
            FlowExecutor flow = null;
            // The lambda captures the variable, not its value, so it sees the flow assigned on the
            // next line when A executes.
            var first = new JournalCommand("A", _journal) { OnExecute = () => flow.Pause() };
            flow = Flow(first, new JournalCommand("B", _journal), new JournalCommand("C", _journal));
            var done = new ManualResetEventSlim();
            flow.OnWorkComplete = done.Set;

            // ExecuteAsync returns at once; the 500 ms wait timing out shows the paused flow is
            // holding after A.
            flow.ExecuteAsync();
            Assert.False(done.Wait(500));
            // The lock keeps this read from overlapping the worker thread, which may still be
            // touching the list.
            lock (_journal) { Assert.Equal(new[] { "execute A" }, _journal); }

            flow.Cancel();

            Assert.True(done.Wait(5000));
            // The flow stopped before B, yet B is rolled back although it never executed; A
            // follows and C is untouched.
            Assert.Equal(new[] { "execute A", "rollback B", "rollback A" }, _journal);
        }

        [Fact]
        public void AResumedFlowRunsOn()
        {
            FlowExecutor flow = null;
            var first = new JournalCommand("A", _journal) { OnExecute = () => flow.Pause() };
            flow = Flow(first, new JournalCommand("B", _journal));
            var done = new ManualResetEventSlim();
            flow.OnWorkComplete = done.Set;

            flow.ExecuteAsync();
            Assert.False(done.Wait(300));
            // Resume lets the waiting worker carry on with B; without it the 5000 ms wait would
            // fail.
            flow.Resume();

            Assert.True(done.Wait(5000));
            // No "continue" entry appears because this flow was built without a continuation.
            Assert.Equal(new[] { "execute A", "execute B", "save A", "save B" }, _journal);
        }
    }
}
