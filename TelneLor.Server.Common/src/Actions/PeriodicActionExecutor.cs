/*
 * Runs registered actions repeatedly on a single background loop, starting each one no sooner than
 * IntervalBetweenExecutions after its last launch. Actions sit in a linked list guarded by
 * _lockSync. Each pass of DoWork looks only at the head: if it is due, it is launched on its own
 * task, given a new LaunchTime and moved to the tail unless its predicate refuses. The loop then
 * sleeps until the new head is due, an attach wakes it, or cancellation fires. Start must be
 * called before anything runs. Stop cancels the loop, and Dispose calls Stop first if needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.Actions
{
    public class PeriodicActionExecutor : IPeriodicActionExecutor, IDisposable
    {
        /// <summary>
        /// A zero interval leaves the worker idle until IntervalBetweenExecutions gets a positive
        /// value.
        /// </summary>
        public PeriodicActionExecutor(CancellationToken cancellationToken, ISWLogger logger)
            :this(TimeSpan.FromMilliseconds(0),cancellationToken, logger) {}

        /// <summary>
        /// LaunchTime is the earliest time this entry may run next; DateTime.MinValue makes it due
        /// at once.
        /// </summary>
        private class PeriodicAction
        {
            public string ActionId { get; set; }
            public Action<string> Action { get; set; }
            public DateTime LaunchTime { get; set; }
            public Predicate<string> AllowNextRun { get; set; }
        }

        #region Private variables
        
        private bool _disposed;
        private CancellationTokenSource _cancellationTokenSource;
        private Task _workerTask;
        protected ISWLogger _logger;
        private TimeSpan _intervalBetweenExecutions; 
        private object _lockSync = new object();
        /// <summary>
        /// The head is the only entry checked on each pass; all access is under _lockSync.
        /// </summary>
        private LinkedList<PeriodicAction> _actionQueue = new LinkedList<PeriodicAction>();
        /// <summary>
        /// Lets an attach wake the worker early, so a new entry does not wait out a long sleep.
        /// </summary>
        private AutoResetEvent _newActionAttached = new AutoResetEvent(false);
        /// <summary>
        /// Signalled only while the interval is positive; the worker blocks on it while the
        /// interval is zero or negative.
        /// </summary>
        private AutoResetEvent _correctIntervalValue = new AutoResetEvent(false);

        #endregion 

        public PeriodicActionExecutor(TimeSpan intervalBetweenExecutions, CancellationToken cancellationToken, ISWLogger logger)
        {
            this.IntervalBetweenExecutions = intervalBetweenExecutions;
            // The linked source lets Stop cancel the worker without cancelling the caller's token,
            // while cancelling the caller's token still stops the worker.
            _cancellationTokenSource =
                CancellationTokenSource.CreateLinkedTokenSource(new CancellationToken[] {cancellationToken});
            _logger = logger;
        }

        public TimeSpan IntervalBetweenExecutions
        {
            get { return _intervalBetweenExecutions; }
            set
            {
                _intervalBetweenExecutions = value;
                if (_intervalBetweenExecutions.Ticks > 0)
                {
                    _correctIntervalValue.Set();
                }
                else
                {
                    _correctIntervalValue.Reset();
                }
            }
        }

        public void Start()
        {
            // LongRunning gives the loop its own thread, since it spends most of its time blocked
            // in WaitAny.
            _workerTask = Task.Factory.StartNew(DoWork, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void Stop()
        {
            _cancellationTokenSource.Cancel();

            if (_workerTask == null)
            {
                return;
            }

            Task[] taskArr = {_workerTask};

            // Waits a bounded time for the loop to see cancellation and returns whether or not it
            // has ended.
            Task.WaitAny(taskArr, this.IntervalBetweenExecutions.Milliseconds);
        }

        public void AttachAction(string actionId, Action<string> action, Predicate<string> allowNextRun)
        {
            if (actionId == null)
            {
                throw new ArgumentNullException("actionId");
            }

            // A null allowNextRun means the action repeats until it is detached.
            var periodicAction = new PeriodicAction
                                     {
                                         ActionId = actionId, 
                                         Action = action, 
                                         LaunchTime = DateTime.MinValue, 
                                         AllowNextRun = allowNextRun ?? (x => true)
                                     };

            lock (_lockSync)
            {
                // AddFirst puts a new entry ahead of waiting ones, so it runs on the next pass.
                _actionQueue.AddFirst(periodicAction);
                _newActionAttached.Set();
            }
        }

        public void DetachAction(string actionId)
        {
            PeriodicAction itemToRemove;
            lock (_lockSync)
            {
                itemToRemove = _actionQueue.FirstOrDefault(x => x.ActionId.Equals(actionId));
                if (itemToRemove != null)
                {
                    _actionQueue.Remove(itemToRemove);
                }
            }
        }

        private void DoWork()
        {
            while (!_cancellationTokenSource.Token.IsCancellationRequested)
            {
                // Default sleep when nothing is queued: Int32.MaxValue milliseconds, about 24.8
                // days.
                TimeSpan spanBeforeNextRun = TimeSpan.FromMilliseconds(Int32.MaxValue);
                lock (_lockSync)
                {
                    DateTime currentDateTime = DateTime.Now;

                    var currentActionNode = _actionQueue.First;

                    if (currentActionNode == null)
                    {
                        // There are no any actions attached for processing. 
                    }
                    else
                    {
                        if (this.IntervalBetweenExecutions.Ticks <= 0)
                        {
                            // We should wait until _correctIntervalValue will be setted
                        }
                        else
                        {
                            if (currentActionNode.Value.LaunchTime <= currentDateTime)
                            {
                                // The action runs on its own task, so a slow action does not hold
                                // the lock or delay the loop.
                                Task.Factory.StartNew(() => currentActionNode.Value.Action(currentActionNode.Value.ActionId), _cancellationTokenSource.Token);
                                _actionQueue.RemoveFirst();
                                currentActionNode.Value.LaunchTime = currentDateTime + IntervalBetweenExecutions;

                                // AllowNextRun is asked after this launch, so returning false
                                // stops later runs but not this one.
                                if (currentActionNode.Value.AllowNextRun(currentActionNode.Value.ActionId))
                                {
                                    _actionQueue.AddLast(currentActionNode);
                                }

                                // Example with a 5 s interval: attach A, then B. B is first and
                                // both have MinValue. Pass 1 runs B, sets it to now+5 s and moves
                                // it last. A is now first and already due, so the span is negative
                                // and is clamped to zero below. Pass 2 then runs A at once, and
                                // pass 3 sleeps about 5 s until B.
                                spanBeforeNextRun = _actionQueue.First != null
                                                        ? _actionQueue.First.Value.LaunchTime - currentDateTime
                                                        : TimeSpan.FromMilliseconds(Int32.MaxValue);

                            }
                            else
                            {
                                spanBeforeNextRun = currentActionNode.Value.LaunchTime - currentDateTime;
                            }
                        }

                    }
                }

                if (spanBeforeNextRun < TimeSpan.Zero)
                {
                    spanBeforeNextRun = TimeSpan.Zero;
                }
                
                if (this.IntervalBetweenExecutions.Ticks > 0)
                {
                    // Wait until next launch time or _cancelationTokenSource.Cancel() or _newActionAttached is setted.
                    WaitHandle.WaitAny(new[] {_cancellationTokenSource.Token.WaitHandle, _newActionAttached},
                                       spanBeforeNextRun);
                }
                else
                {
                    // With no usable interval there is no timeout; only cancellation or a positive
                    // interval ends the wait.
                    WaitHandle.WaitAny(new[] { _cancellationTokenSource.Token.WaitHandle, _correctIntervalValue });
                }
                
                // WaitAny already clears the auto-reset event when it wakes through it; this also
                // clears a signal left after a timeout or cancellation wake.
                _newActionAttached.Reset();
            }
        }

        #region IDisposable

        public void Dispose()
        {
            // Stop is called only if cancellation has not happened yet.
            if (!_cancellationTokenSource.Token.IsCancellationRequested)
            {
                Stop();
            }
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing && _workerTask != null)
                {
                    // The task is disposed only once finished, since Task.Dispose throws for a
                    // task still running.
                    if (_workerTask.IsCanceled || _workerTask.IsCompleted || _workerTask.IsFaulted)
                    {
                        _workerTask.Dispose();
                        _workerTask = null;
                    }
                }

                _disposed = true;
            }
        }

        #endregion
    }
}
