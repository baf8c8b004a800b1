// Stand-in for CSLA .NET's server-side DataPortalException: written from this product's callers; not the library's code.
namespace Csla.Server
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown by the server side of the data portal when an operation fails; the cause is the
    /// inner exception. The client turns it into a <see cref="Csla.DataPortalException"/>.
    /// </summary>
    [Serializable]
    public class DataPortalException : Exception
    {
        /// <summary>
        /// Creates the exception.
        /// </summary>
        public DataPortalException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserializes the exception.
        /// </summary>
        protected DataPortalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
