// Stand-in for CSLA .NET's CallMethodException: written from this product's callers; not the library's code.
namespace Csla.Reflection
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Wraps the exception thrown by a business object method the data portal called; the
    /// method's exception is the inner exception.
    /// </summary>
    [Serializable]
    public class CallMethodException : Exception
    {
        /// <summary>
        /// Creates the exception.
        /// </summary>
        /// <param name="message">Message naming the failed call.</param>
        /// <param name="innerException">The exception the method threw.</param>
        public CallMethodException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserializes the exception.
        /// </summary>
        protected CallMethodException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
