/*
 * Callback signature that receives an IWorkItemResult, for handling after execution.
 */
namespace TelneLor.Server.Common.Threading
{
	public delegate void PostExecuteWorkItemCallback(IWorkItemResult wir);
}
