// Stand-in for CSLA .NET's data portal support types (operations, event args, exceptions, RunLocal): written from this product's callers; not the library's code.
namespace Csla
{
    using System;
    using System.Runtime.Serialization;

    using Csla.Server;

    /// <summary>
    /// The operations of the data portal.
    /// </summary>
    public enum DataPortalOperations
    {
        /// <summary>DataPortal_Create.</summary>
        Create,

        /// <summary>DataPortal_Fetch.</summary>
        Fetch,

        /// <summary>DataPortal_Insert / DataPortal_Update / DataPortal_DeleteSelf.</summary>
        Update,

        /// <summary>DataPortal_Delete.</summary>
        Delete,

        /// <summary>DataPortal_Execute of a command object.</summary>
        Execute
    }

    /// <summary>
    /// Describes a data portal call.
    /// </summary>
    public class DataPortalEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the description of a call.
        /// </summary>
        /// <param name="dataPortalContext">The call's context.</param>
        /// <param name="objectType">The business object type.</param>
        /// <param name="operation">The operation.</param>
        public DataPortalEventArgs(DataPortalContext dataPortalContext, Type objectType, DataPortalOperations operation)
        {
            DataPortalContext = dataPortalContext;
            ObjectType = objectType;
            Operation = operation;
        }

        /// <summary>Gets the call's context.</summary>
        public DataPortalContext DataPortalContext { get; private set; }

        /// <summary>Gets the business object type.</summary>
        public Type ObjectType { get; private set; }

        /// <summary>Gets the operation.</summary>
        public DataPortalOperations Operation { get; private set; }
    }

    /// <summary>
    /// Marks a DataPortal_XYZ method that always runs in the calling process, whatever proxy
    /// is configured.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RunLocalAttribute : Attribute
    {
    }

    /// <summary>
    /// Thrown by the data portal when a business object method (or the server-side
    /// authorization) failed. The inner exception is a
    /// <see cref="Csla.Reflection.CallMethodException"/> wrapping what the method threw, or
    /// the authorization exception.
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

        /// <summary>
        /// Gets the exception the business code threw: the first inner exception that is not
        /// one of the data portal's wrappers.
        /// </summary>
        public Exception BusinessException
        {
            get
            {
                Exception current = InnerException;
                while (current != null
                    && (current is Csla.Reflection.CallMethodException
                        || current is Csla.Server.DataPortalException
                        || current is DataPortalException
                        || current is System.Reflection.TargetInvocationException)
                    && current.InnerException != null)
                {
                    current = current.InnerException;
                }

                return current ?? this;
            }
        }
    }

    /// <summary>
    /// Stands for "no criteria": the data portal then calls the parameterless
    /// DataPortal_XYZ method.
    /// </summary>
    [Serializable]
    internal sealed class EmptyCriteria
    {
        public static readonly EmptyCriteria Instance = new EmptyCriteria();

        private EmptyCriteria()
        {
        }

        /// <summary>
        /// Turns criteria into the arguments of the DataPortal_XYZ method.
        /// </summary>
        public static object[] ToArguments(object criteria)
        {
            return criteria is EmptyCriteria ? new object[0] : new[] { criteria };
        }
    }
}
