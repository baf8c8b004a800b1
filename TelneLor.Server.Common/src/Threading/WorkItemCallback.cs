/*
 * Signature of work item code: it takes a state object and returns a result object.
 */
namespace TelneLor.Server.Common.Threading
{
    public delegate object WorkItemCallback(object state);
}
