/*
 * Callback signature that receives a WorkItem; it is the event type of IInternalWorkItemResult.
 */
namespace TelneLor.Server.Common.Threading.Internal
{
    internal delegate void WorkItemStateCallback( WorkItem workItem );
}
