using System;
using System.Runtime.Serialization;

namespace TelneLor.Server.Common.Threading
{
    /// <summary>
    /// GetResult was called for a work item that was canceled before it ran.
    /// </summary>
    [Serializable]
    public class WorkItemCancelException : Exception
    {
        public WorkItemCancelException(string message)
            : base(message)
        {
        }

        protected WorkItemCancelException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// GetResult waited longer than its timeout, or its cancel wait handle was signaled, before
    /// the work item ended.
    /// </summary>
    [Serializable]
    public class WorkItemTimeoutException : Exception
    {
        public WorkItemTimeoutException(string message)
            : base(message)
        {
        }

        protected WorkItemTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The work item's callback threw; the callback's exception is the inner exception.
    /// </summary>
    [Serializable]
    public class WorkItemException : Exception
    {
        public WorkItemException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WorkItemException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
