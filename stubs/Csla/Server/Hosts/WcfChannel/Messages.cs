// Stand-in for CSLA .NET's WCF data portal messages (requests and response): written from this product's callers; not the library's code.
namespace Csla.Server.Hosts.WcfChannel
{
    using System;
    using System.Runtime.Serialization;

    using Csla.Serialization;

    /// <summary>
    /// Base of the data portal messages: the message's objects travel as one serialized graph
    /// in a single byte array, so any binding carries them and a business object comes back
    /// whole (values, state and children).
    /// </summary>
    [DataContract(Namespace = WcfPortalNamespace.Value)]
    public abstract class WcfMessage
    {
        /// <summary>
        /// Gets or sets the serialized content (used by WCF).
        /// </summary>
        [DataMember(Name = "Data", IsRequired = true)]
        public byte[] Data
        {
            get { return SerializeContent(); }
            set { SetContent((object[])ObjectCloner.Deserialize(value)); }
        }

        internal virtual byte[] SerializeContent()
        {
            return ObjectCloner.Serialize(GetContent());
        }

        internal abstract object[] GetContent();

        internal abstract void SetContent(object[] content);

        internal static Type ReadType(object name)
        {
            var typeName = name as string;
            return string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName, true);
        }

        internal static string WriteType(Type type)
        {
            return type == null ? null : type.AssemblyQualifiedName;
        }
    }

    /// <summary>
    /// Base of the requests that name a business object type and its criteria.
    /// </summary>
    [DataContract(Namespace = WcfPortalNamespace.Value)]
    public abstract class CriteriaRequest : WcfMessage
    {
        /// <summary>Creates an empty request.</summary>
        protected CriteriaRequest()
        {
        }

        /// <summary>Creates a request.</summary>
        protected CriteriaRequest(Type objectType, object criteria, DataPortalContext context)
        {
            ObjectType = objectType;
            Criteria = criteria;
            Context = context;
        }

        /// <summary>Gets or sets the business object type.</summary>
        public Type ObjectType { get; set; }

        /// <summary>Gets or sets the criteria.</summary>
        public object Criteria { get; set; }

        /// <summary>Gets or sets the client context (user).</summary>
        public DataPortalContext Context { get; set; }

        internal override object[] GetContent()
        {
            return new object[] { WriteType(ObjectType), Criteria, Context };
        }

        internal override void SetContent(object[] content)
        {
            ObjectType = ReadType(content[0]);
            Criteria = content[1];
            Context = (DataPortalContext)content[2];
        }
    }

    /// <summary>
    /// Request to create an object.
    /// </summary>
    [DataContract(Namespace = WcfPortalNamespace.Value)]
    public class CreateRequest : CriteriaRequest
    {
        /// <summary>Creates an empty request.</summary>
        public CreateRequest()
        {
        }

        /// <summary>Creates a request.</summary>
        public CreateRequest(Type objectType, object criteria, DataPortalContext context)
            : base(objectType, criteria, context)
        {
        }
    }

    /// <summary>
    /// Request to fetch an object.
    /// </summary>
    [DataContract(Namespace = WcfPortalNamespace.Value)]
    public class FetchRequest : CriteriaRequest
    {
        /// <summary>Creates an empty request.</summary>
        public FetchRequest()
        {
        }

        /// <summary>Creates a request.</summary>
        public FetchRequest(Type objectType, object criteria, DataPortalContext context)
            : base(objectType, criteria, context)
        {
        }
    }

    /// <summary>
    /// Request to save an object or run a command.
    /// </summary>
    [DataContract(Namespace = WcfPortalNamespace.Value)]
    public class UpdateRequest : WcfMessage
    {
        /// <summary>Creates an empty request.</summary>
        public UpdateRequest()
        {
        }

        /// <summary>Creates a request.</summary>
        public UpdateRequest(object obj, DataPortalContext context)
        {
            Object = obj;
            Context = context;
        }

        /// <summary>Gets or sets the object to save or the command to run.</summary>
        public object Object { get; set; }

        /// <summary>Gets or sets the client context (user).</summary>
        public DataPortalContext Context { get; set; }

        internal override object[] GetContent()
        {
            return new object[] { Object, Context };
        }

        internal override void SetContent(object[] content)
        {
            Object = content[0];
            Context = (DataPortalContext)content[1];
        }
    }

    /// <summary>
    /// Request to delete an object.
    /// </summary>
    [DataContract(Namespace = WcfPortalNamespace.Value)]
    public class DeleteRequest : CriteriaRequest
    {
        /// <summary>Creates an empty request.</summary>
        public DeleteRequest()
        {
        }

        /// <summary>Creates a request.</summary>
        public DeleteRequest(Type objectType, object criteria, DataPortalContext context)
            : base(objectType, criteria, context)
        {
        }
    }

    /// <summary>
    /// Response of the data portal: the <see cref="DataPortalResult"/> of the call, or the
    /// exception it ended with.
    /// </summary>
    [DataContract(Namespace = WcfPortalNamespace.Value)]
    public class WcfResponse : WcfMessage
    {
        private object result;
        private byte[] serialized;

        /// <summary>Creates an empty response.</summary>
        public WcfResponse()
        {
        }

        /// <summary>
        /// Creates a response. A result (or exception) that cannot be serialized is replaced by
        /// an exception that carries its messages.
        /// </summary>
        public WcfResponse(object result)
        {
            try
            {
                serialized = ObjectCloner.Serialize(new[] { result });
                this.result = result;
            }
            catch (Exception ex)
            {
                this.result = Describe(result as Exception, ex);
            }
        }

        /// <summary>Gets the result: a DataPortalResult or an Exception.</summary>
        public object Result
        {
            get { return result; }
        }

        internal override object[] GetContent()
        {
            return new[] { result };
        }

        internal override byte[] SerializeContent()
        {
            return serialized ?? base.SerializeContent();
        }

        internal override void SetContent(object[] content)
        {
            result = content[0];
            serialized = null;
        }

        private static Exception Describe(Exception original, Exception serializationError)
        {
            if (original == null)
            {
                return new Csla.Server.DataPortalException(
                    "The data portal result could not be serialized: " + serializationError.Message, null);
            }

            try
            {
                ObjectCloner.Serialize(original);
                return original;
            }
            catch (Exception)
            {
            }

            Exception inner = original.InnerException == null ? null : Describe(original.InnerException, serializationError);
            if (original is Csla.Reflection.CallMethodException)
            {
                return new Csla.Reflection.CallMethodException(original.Message, inner);
            }

            if (original is Csla.Server.DataPortalException)
            {
                return new Csla.Server.DataPortalException(original.Message, inner);
            }

            return new Exception(string.Format("{0}: {1}", original.GetType().FullName, original.Message), inner);
        }
    }
}
