/*
 * Callback signature that receives the IWorkItemsGroup it concerns.
 */
namespace TelneLor.Server.Common.Threading
{
	public delegate void WorkItemsGroupIdleHandler(IWorkItemsGroup workItemsGroup);
}
