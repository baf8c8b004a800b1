using System;
using System.Threading;

namespace TelneLor.Server.Common.Threading
{
    /// <summary>
    /// Handle to a queued work item's outcome. The blocking GetResult overloads throw on cancel,
    /// failure or timeout, while the out Exception overloads return null and report the failure
    /// through the out parameter instead.
    /// </summary>
    public interface IWorkItemResult
    {
        // Summary:
        //     Get the result of the work item.  If the work item didn't run yet then the
        //     caller waits until the result is available.
        //          If a work item is canceled then calling GetResult() will throw a WorkItemCancelException
        //          If a work item caused an exception then calling GetResult() will throw a WorkItemException
        // Return:
        //     The result of the work item.
        object GetResult();
        //
        // Summary:
        //     Get the result of the work item.  If the work item didn't run yet then the
        //     caller waits until the result is available or timeout expires.
        //          If a work item is canceled then calling GetResult() will throw a WorkItemCancelException
        //          If a work item caused an exception then calling GetResult() will throw a WorkItemException
        // Parameters:
        //   millisecondsTimeout:
        //     The time in millisecond to wait for the result.  If the value is not exceeded then it
        //     throws the exception WorkItemTimeoutException.
        //
        //   exitContext:
        //     If the first parameter is different than zero then it exits the synchronized domain
        //     before the wait and acquires it again afterwards. If the first parameter is
        //     zero the second parameter has no influence.
        // Return:
        //     The result of the work item.
        object GetResult(int millisecondsTimeout, bool exitContext);
        
        //
        // Summary:
        //     Get the result of the work item.  If the work item didn't run yet then the
        //     caller waits until the result is available or timeout expires.
        //          If a work item is canceled then calling GetResult() will throw a WorkItemCancelException
        //          If a work item caused an exception then calling GetResult() will throw a WorkItemException
        // Parameters:
        //   timeout:
        //     The time to wait for the result.  If the value is not exceeded then it throws
        //     the exception WorkItemTimeoutException.
        //
        //   exitContext:
        //     If the first parameter is different than zero then it exits the synchronized domain
        //     before the wait and acquires it again afterwards. If the first parameter is
        //     zero the second parameter has no influence.
        // Return:
        //     The result of the work item.
        object GetResult(TimeSpan timeout, bool exitContext);
        //
        // Summary:
        //     Get the result of the work item.  If the work item didn't run yet then the
        //     caller waits until the result is available or timeout expires.
        //          If a work item is canceled then calling GetResult() will throw a WorkItemCancelException
        //          If a work item caused an exception then calling GetResult() will throw a WorkItemException
        // Parameters:
        //   millisecondsTimeout:
        //     The time in millisecond to wait for the result.  If the value is not exceeded then it
        //     throws the exception WorkItemTimeoutException.
        //
        //   exitContext:
        //     If the first parameter is different than zero then it exits the synchronized domain
        //     before the wait and acquires it again afterwards. If the first parameter is
        //     zero the second parameter has no influence.
        //
        //   cancelWaitHandle:
        //     A cancel wait handle to interrupt the blocking if the work item has been
        //     canceled. If the cancelWaitHandle is null then the GetResult continue to block
        //     until the work item completes.
        // Return:
        //     The result of the work item.
        object GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle);
        //
        // Summary:
        //     Get the result of the work item.  If the work item didn't run yet then the
        //     caller waits until the result is available or timeout expires.
        //          If a work item is canceled then calling GetResult() will throw a WorkItemCancelException
        //          If a work item caused an exception then calling GetResult() will throw a WorkItemException
        // Parameters:
        //   timeout:
        //     The time to wait for the result.  If the value is not exceeded then it throws
        //     the exception WorkItemTimeoutException.
        //
        //   exitContext:
        //     If the first parameter is different than zero then it exits the synchronized domain
        //     before the wait and acquires it again afterwards. If the first parameter is
        //     zero the second parameter has no influence.
        //
        //   cancelWaitHandle:
        //     A cancel wait handle to interrupt the blocking if the work item has been
        //     canceled. If the cancelWaitHandle is null then the GetResult continue to block
        //     until the work item completes.
        // Return:
        //     The result of the work item.
        object GetResult(TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle);
        //
        // Summary:
        //     Get the result of the work item.  If the work item didn't run yet then the
        //     caller waits until the result is available.
        // Returns:
        //     The result of the work item or null in case of exception.
        object GetResult(out Exception e);
        //
        // Summary:
        //     Get the result of the work item.  If the work item didn't run yet then the
        //     caller waits until the result is available or timeout expires.
        // Parameters:
        //   millisecondsTimeout:
        //     The time in millisecond to wait for the result.  If the value is not exceeded then it
        //     throws the exception WorkItemTimeoutException.
        //
        //   exitContext:
        //     If the first parameter is different than zero then it exits the synchronized domain
        //     before the wait and acquires it again afterwards. If the first parameter is
        //     zero the second parameter has no influence.
        // Returns:
        //     The result of the work item.
        //     It returns null in case of exception.
        object GetResult(int millisecondsTimeout, bool exitContext, out Exception e);
        //
        // Summary:
        //     Get the result of the work item.  If the work item didn't run yet then the
        //     caller waits until the result is available or timeout expires.
        //          If a work item is canceled then calling GetResult() will throw a WorkItemCancelException
        //          If a work item caused an exception then calling GetResult() will throw a WorkItemException
        // Parameters:
        //   timeout:
        //     The time to wait for the result.  If the value is not exceeded then it throws
        //     the exception WorkItemTimeoutException.
        //
        //   exitContext:
        //     If the first parameter is different than zero then it exits the synchronized domain
        //     before the wait and acquires it again afterwards. If the first parameter is
        //     zero the second parameter has no influence.
        // Returns:
        //     The result of the work item.
        //     It returns null in case of exception.
        object GetResult(TimeSpan timeout, bool exitContext, out Exception e);
        //
        // Summary:
        //     Get the result of the work item.  If the work item didn't run yet then the
        //     caller waits until the result is available or timeout expires.
        //          If a work item is canceled then calling GetResult() will throw a WorkItemCancelException
        //          If a work item caused an exception then calling GetResult() will throw a WorkItemException
        // Parameters:
        //   millisecondsTimeout:
        //     The time in millisecond to wait for the result.  If the value is not exceeded then it
        //     throws the exception WorkItemTimeoutException.
        //
        //   exitContext:
        //     If the first parameter is different than zero then it exits the synchronized domain
        //     before the wait and acquires it again afterwards. If the first parameter is
        //     zero the second parameter has no influence.
        //
        //   cancelWaitHandle:
        //     A cancel wait handle to interrupt the blocking if the work item has been
        //     canceled. If the cancelWaitHandle is null then the GetResult continue to block
        //     until the work item completes.
        // Returns:
        //     The result of the work item.
        //     It returns null in case of exception.
        object GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle, out Exception e);
        //
        // Summary:
        //     Get the result of the work item.  If the work item didn't run yet then the
        //     caller waits until the result is available or timeout expires.
        //          If a work item is canceled then calling GetResult() will throw a WorkItemCancelException
        //          If a work item caused an exception then calling GetResult() will throw a WorkItemException
        // Parameters:
        //   timeout:
        //     The time to wait for the result.  If the value is not exceeded then it throws
        //     the exception WorkItemTimeoutException.
        //
        //   exitContext:
        //     If the first parameter is different than zero then it exits the synchronized domain
        //     before the wait and acquires it again afterwards. If the first parameter is
        //     zero the second parameter has no influence.
        //
        //   cancelWaitHandle:
        //     A cancel wait handle to interrupt the blocking if the work item has been
        //     canceled. If the cancelWaitHandle is null then the GetResult continue to block
        //     until the work item completes.
        // Returns:
        //     The result of the work item.
        //     It returns null in case of exception.
        object GetResult(TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle, out Exception e);
        // Summary:
        //     Get a value that indicates if the work item has completed.
        bool IsCompleted { get; }
        //
        // Summary:
        //     Get a value that indicates if the work item has been canceled.
        bool IsCanceled { get; }

        //
        // Summary:
        //     Returns the user-defined object that was passed to the user delegate (WorkItemCallback).
        object State { get; }
        //
        // Summary:
        //     Cancel the work item execution.  If the work item already executed, even if
        //     executing right now, it will not be returned to the thread pool.
        // Return:
        //     If the work item has been canceled before execution then it has returns true.  
        bool Cancel();
        //
        // Summary:
        //     Gets the priority of the work item
        WorkItemPriority WorkItemPriority { get; }
        //
        // Summary:
        //     Gets the work item result.
        object Result { get; }
        //
        // Summary:
        //     Gets the work item exception.
        object Exception { get; }
    }
}
