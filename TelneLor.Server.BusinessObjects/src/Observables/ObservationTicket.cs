/*
 * Client-side handle for one observable server execution: a new ticket gets a fresh Guid, and
 * WaitForResult polls ObservationManager.Observe with that ID every UpdateInterval, handing each
 * status to the optional UpdateLoopDelegate until the status is finished, then turns the outcome
 * into a return value, an IsCanceled flag or an exception.
 */
namespace TelneLor.Server.BusinessObjects.Observables
{
    using System;
    using System.Threading;

    [Serializable]
    public class ObservationTicket<TResult>
    {
        public Guid ID { get; set; }

        public Action<ObservationStatus> UpdateLoopDelegate { get; set; }

        private static readonly TimeSpan defaultUpdateInterval = TimeSpan.FromSeconds(1);

        public TimeSpan UpdateInterval { get; set; }
        public bool IsCanceled { get; private set; }

        public ObservationTicket()
        {
            ID = Guid.NewGuid();
            UpdateInterval = defaultUpdateInterval;
        }

        /// <summary>
        /// Each pass makes exactly one server Observe call and then sleeps UpdateInterval, which is
        /// one second unless changed, so a run that finishes in 2.5 seconds is seen on about the
        /// fourth pass.
        /// </summary>
        public TResult WaitForResult()
        {
            while (true)
            {
                var status = Observe();

                if (UpdateLoopDelegate != null)
                {
                    UpdateLoopDelegate(status);
                }

                if (status.IsFinnished)
                {
                    if (status.State == ObservationStatus.ExecutionState.Cancelled)
                    {
                        // A cancelled run still falls through to return whatever result the server
                        // stored, which for a bulk call holds the results gathered before the loop
                        // stopped.
                        IsCanceled = true;
                    }
                    if (status.State == ObservationStatus.ExecutionState.Faulted)
                    {
                        throw new Exception(String.Format("Execution with ID: '{0}' failed", ID));
                    }
                    // A null stored result, such as a method that returned null, yields
                    // default(TResult), so 0 for int.
                    return status.Result == null ? default(TResult) : (TResult)status.Result;
                }
                Thread.Sleep(UpdateInterval);
            }
        }

        public ObservationStatus Observe()
        {
            // The server drops an entry on the first observation that finds it finished, so
            // observing the same ticket again afterwards makes the server throw because the ID is
            // no longer found.
            var status = ObservationManager.Observe(ID);
            if (status == null)
            {
                throw new Exception(String.Format("Cannot observe execution with ID: '{0}'", ID));
            }
            return status;
        }
    }
}
