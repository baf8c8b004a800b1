// Stand-in for CSLA .NET's IAuthorizeDataPortal and AuthorizeRequest: written from this product's callers; not the library's code.
namespace Csla.Server
{
    using System;

    /// <summary>
    /// Checks each call on the server side of the data portal before the business object is
    /// touched. The implementation is named by appSettings "CslaAuthorizationProvider"; it
    /// refuses a call by throwing.
    /// </summary>
    public interface IAuthorizeDataPortal
    {
        /// <summary>
        /// Checks a call; throws to refuse it.
        /// </summary>
        /// <param name="clientRequest">The call.</param>
        void Authorize(AuthorizeRequest clientRequest);
    }

    /// <summary>
    /// A data portal call as the authorizer sees it.
    /// </summary>
    public class AuthorizeRequest
    {
        internal AuthorizeRequest(Type objectType, object requestObject, DataPortalOperations operation)
        {
            ObjectType = objectType;
            RequestObject = requestObject;
            Operation = operation;
        }

        /// <summary>Gets the business object type of the call.</summary>
        public Type ObjectType { get; private set; }

        /// <summary>Gets the criteria or the object sent by the client.</summary>
        public object RequestObject { get; private set; }

        /// <summary>Gets the operation.</summary>
        public DataPortalOperations Operation { get; private set; }
    }

    /// <summary>
    /// The authorizer used when none is configured: allows every call.
    /// </summary>
    internal sealed class NullAuthorizer : IAuthorizeDataPortal
    {
        public void Authorize(AuthorizeRequest clientRequest)
        {
        }
    }
}
