// Stand-in for CSLA .NET's DataPortalContext: written from this product's callers; not the library's code.
namespace Csla.Server
{
    using System;
    using System.Security.Principal;

    /// <summary>
    /// What the client sends along with each data portal call: the user, and whether the call
    /// crosses to a remote server.
    /// </summary>
    [Serializable]
    public class DataPortalContext
    {
        /// <summary>
        /// Creates the context.
        /// </summary>
        /// <param name="principal">The client's user.</param>
        /// <param name="isRemotePortal">True when the call goes to a remote server.</param>
        public DataPortalContext(IPrincipal principal, bool isRemotePortal)
        {
            Principal = principal;
            IsRemotePortal = isRemotePortal;
        }

        /// <summary>Gets the client's user.</summary>
        public IPrincipal Principal { get; private set; }

        /// <summary>Gets whether the call goes to a remote server.</summary>
        public bool IsRemotePortal { get; private set; }
    }
}
