namespace TelneLor.Server.Common.Threading
{
    /// <summary>
    /// A named set of work items run by pool threads.
    /// </summary>
    public interface IWorkItemsGroup
    {
        string Name { get; set; }

        /// <summary>
        /// Queues the callback with its state at normal priority.
        /// </summary>
        IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state);

        /// <summary>
        /// Raised when the last work item has run and none is waiting.
        /// </summary>
        event WorkItemsGroupIdleHandler OnIdle;
    }
}
