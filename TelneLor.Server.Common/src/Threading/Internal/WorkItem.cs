/*
 * Holds one callback with its state and priority and lets other threads wait for its outcome. A
 * pool thread calls Execute, which moves the item from Queued to InProgress to Completed, while
 * Cancel can move a still-queued item to Canceled; both changes are made under syncLock, so only
 * one of them takes effect. Either path sets the ended event, and every GetResult overload funnels
 * into one that waits on it, then returns the result, hands back the callback's exception, or
 * throws for a timeout or a cancel.
 */
using System;
using System.Threading;

namespace TelneLor.Server.Common.Threading.Internal
{
    /// <summary>
    /// One queued callback with its state, and the handle to its outcome.
    /// </summary>
    internal class WorkItem : IWorkItemResult, IInternalWorkItemResult, IHasWorkItemPriority
    {
        /// <summary>
        /// States only move forward: Queued goes to InProgress and then Completed in Execute, or to
        /// Canceled in Cancel, and nothing returns to Queued.
        /// </summary>
        private enum WorkItemState
        {
            Queued,
            InProgress,
            Completed,
            Canceled
        }

        private readonly WorkItemCallback callback;
        private readonly object state;
        private readonly WorkItemPriority priority;
        private readonly object syncLock = new object();

        /// <summary>
        /// Set once the work item has run or was canceled.
        /// </summary>
        private readonly ManualResetEvent ended = new ManualResetEvent(false);

        private WorkItemState workItemState = WorkItemState.Queued;
        /// <summary>
        /// Written by Execute before ended is set, and read by GetResult after its wait on ended
        /// returns.
        /// </summary>
        private object result;
        private Exception exception;

        public event WorkItemStateCallback OnWorkItemStarted;
        public event WorkItemStateCallback OnWorkItemCompleted;

        public WorkItem(WorkItemCallback callback, object state, WorkItemPriority priority)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            this.callback = callback;
            this.state = state;
            this.priority = priority;
        }

        /// <summary>
        /// Runs the callback on the calling thread unless the item was canceled; an exception from
        /// the callback is kept as the item's exception.
        /// </summary>
        public void Execute()
        {
            lock (syncLock)
            {
                // A canceled item, or one that has already run, is left alone, so a second Execute
                // call does nothing.
                if (workItemState != WorkItemState.Queued)
                {
                    return;
                }
                workItemState = WorkItemState.InProgress;
            }

            Raise(OnWorkItemStarted);
            try
            {
                result = callback(state);
            }
            catch (Exception ex)
            {
                // The exception is stored rather than rethrown; GetResult later returns it through
                // its out parameter or wraps it in WorkItemException.
                exception = ex;
            }
            finally
            {
                lock (syncLock)
                {
                    // Completed is set before ended, so a thread that wakes on ended sees
                    // IsCompleted as true.
                    workItemState = WorkItemState.Completed;
                }
                ended.Set();
                Raise(OnWorkItemCompleted);
            }
        }

        private void Raise(WorkItemStateCallback handler)
        {
            if (handler != null)
            {
                handler(this);
            }
        }

        #region IWorkItemResult Members

        public object GetResult()
        {
            return GetResult(Timeout.Infinite, true, null);
        }

        public object GetResult(int millisecondsTimeout, bool exitContext)
        {
            return GetResult(millisecondsTimeout, exitContext, null);
        }

        public object GetResult(TimeSpan timeout, bool exitContext)
        {
            // The TimeSpan is cut to whole milliseconds, so 1.5 s gives 1500, and a TimeSpan of -1
            // ms equals Timeout.Infinite.
            return GetResult((int)timeout.TotalMilliseconds, exitContext, null);
        }

        public object GetResult(TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle)
        {
            return GetResult((int)timeout.TotalMilliseconds, exitContext, cancelWaitHandle);
        }

        public object GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle)
        {
            Exception e;
            object value = GetResult(millisecondsTimeout, exitContext, cancelWaitHandle, out e);
            // Overloads without an out parameter turn the callback's exception into a thrown
            // WorkItemException that carries it as the inner exception.
            if (e != null)
            {
                throw new WorkItemException("The work item's callback threw an exception.", e);
            }
            return value;
        }

        public object GetResult(out Exception e)
        {
            return GetResult(Timeout.Infinite, true, null, out e);
        }

        public object GetResult(int millisecondsTimeout, bool exitContext, out Exception e)
        {
            return GetResult(millisecondsTimeout, exitContext, null, out e);
        }

        public object GetResult(TimeSpan timeout, bool exitContext, out Exception e)
        {
            return GetResult((int)timeout.TotalMilliseconds, exitContext, null, out e);
        }

        public object GetResult(TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle, out Exception e)
        {
            return GetResult((int)timeout.TotalMilliseconds, exitContext, cancelWaitHandle, out e);
        }

        /// <summary>
        /// Waits for the item to end; throws WorkItemTimeoutException when the wait ends first and
        /// WorkItemCancelException for a canceled item.
        /// </summary>
        public object GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle, out Exception e)
        {
            // The ended event is at index 0, so WaitAny returns 0 only when the item ended; the
            // cancel handle, if given, is at index 1.
            WaitHandle[] handles = cancelWaitHandle == null
                ? new WaitHandle[] { ended }
                : new WaitHandle[] { ended, cancelWaitHandle };

            int signaled = WaitHandle.WaitAny(handles, millisecondsTimeout, exitContext);
            // Any value but 0, whether WaitHandle.WaitTimeout or 1 for the cancel handle, means
            // the wait ended first.
            if (signaled != 0)
            {
                throw new WorkItemTimeoutException("The work item did not end while its result was awaited.");
            }

            // Cancel also sets ended, so a wait that returns 0 must still tell a canceled item
            // from a finished one.
            if (IsCanceled)
            {
                throw new WorkItemCancelException("The work item was canceled.");
            }

            e = exception;
            // When the callback threw, the result is null and the exception goes out through e, so
            // callers must check e because a null result can also be a real return value.
            return e == null ? result : null;
        }

        public bool IsCompleted
        {
            get
            {
                lock (syncLock)
                {
                    return workItemState == WorkItemState.Completed;
                }
            }
        }

        public bool IsCanceled
        {
            get
            {
                lock (syncLock)
                {
                    return workItemState == WorkItemState.Canceled;
                }
            }
        }

        public object State
        {
            get { return state; }
        }

        /// <summary>
        /// Only a work item still waiting in the queue can be canceled.
        /// </summary>
        public bool Cancel()
        {
            lock (syncLock)
            {
                if (workItemState != WorkItemState.Queued)
                {
                    return false;
                }
                workItemState = WorkItemState.Canceled;
            }
            // Set after the lock is left, so threads blocked in GetResult wake and then throw
            // WorkItemCancelException.
            ended.Set();
            return true;
        }

        public WorkItemPriority WorkItemPriority
        {
            get { return priority; }
        }

        public object Result
        {
            get { return result; }
        }

        public object Exception
        {
            get { return exception; }
        }

        #endregion
    }
}
