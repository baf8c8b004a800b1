using System;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects
{
    /// <summary>
    /// An exception to throw in the DS when we can't connect to the OTI to gather real-time data.
    /// </summary>
    [Serializable]
    public class OtiNotAvailableException : Exception
    {
        /// <summary>
        /// The message is always fixed; callers cannot supply text or an inner exception.
        /// </summary>
        public OtiNotAvailableException()
            : base("Internet Session Server Role not available")
        {
        }

        /// <summary>
        /// Deserialization calls this constructor; without it, restoring the serialized exception
        /// fails.
        /// </summary>
        protected OtiNotAvailableException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
