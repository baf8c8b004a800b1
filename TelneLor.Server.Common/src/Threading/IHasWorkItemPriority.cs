/*
 * Contract for objects that expose a WorkItemPriority value.
 */
namespace TelneLor.Server.Common.Threading
{
    public interface IHasWorkItemPriority
    {
        WorkItemPriority WorkItemPriority { get; }
    }
}
