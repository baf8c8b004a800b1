/*
 * Internal contract that raises events, passing the WorkItem, when the item starts and when it
 * completes.
 */
namespace TelneLor.Server.Common.Threading.Internal
{
    internal interface IInternalWorkItemResult
    {
        event WorkItemStateCallback OnWorkItemStarted;
        event WorkItemStateCallback OnWorkItemCompleted;
    }
}
