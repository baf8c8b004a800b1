namespace TelneLor.Server.BusinessObjects.Observables
{
    using System;

    /// <summary>
    /// This class is used to track state of asynchronous execution on server.
    /// </summary>
    [Serializable]
    public class ObservationStatus
    {
        public enum ExecutionState
        {
            Unknown,
            Running,
            Completed,
            Faulted,
            Cancelled
        }

        /// <summary>
        /// Total number iterations to be run asynchronously
        /// </summary>
        public int TotalIterations { get; set; }

        /// <summary>
        /// Current iteration that is beeing run asynchronously
        /// </summary>
        public int CurrentIteration { get; set; }

        /// <summary>
        /// Percent of asynchronous execution completed
        /// </summary>
        public int Percentage
        {
            get
            {
                // This guards the division. The parameterless constructor leaves TotalIterations
                // at 0.
                if (TotalIterations == 0)
                {
                    return 0;
                }
                // For example, 3 of 8 iterations gives 37.5, truncated to 37. Min caps the value
                // at 100 if CurrentIteration goes past the total.
                return (int)Math.Min(100, ((CurrentIteration / (double)TotalIterations) * 100));
            }
        }

        /// <summary>
        /// Result of execution that is finished.
        /// </summary>
        internal object Result { get; set; }

        /// <summary>
        /// The state of execution
        /// </summary>
        public ExecutionState State { get; set; }

        /// <summary>
        /// check if the execution is finished (has the result)
        /// </summary>
        public bool IsFinnished
        {
            get
            {
                // Unknown and Running are not finished, so WaitForResult keeps polling while in
                // them.
                return State == ExecutionState.Completed || State == ExecutionState.Faulted || State == ExecutionState.Cancelled;
            }
        }

        public ObservationStatus(int totalIterations, int currentIterations, ExecutionState state)
        {
            // Zero is allowed for both counts; only negative values are rejected.
            if (totalIterations < 0)
            {
                throw new ArgumentOutOfRangeException("totalIterations","value has to be positive");
            }

            if (currentIterations < 0)
            {
                throw new ArgumentOutOfRangeException("currentIteration", "value has to be positive");
            }
            this.TotalIterations = totalIterations;
            this.CurrentIteration = currentIterations;
            this.State = state;
        }

        public ObservationStatus(int totalIterations) : this(totalIterations, 0, ExecutionState.Running)
        {
        }

        public ObservationStatus() : this(0, 0, ExecutionState.Unknown)
        {
        }
    }
}
