// Stand-in for CSLA .NET's UnauthenticatedPrincipal: written from this product's callers; not the library's code.
namespace Csla.Security
{
    using System;
    using System.Security.Principal;

    /// <summary>
    /// The principal of a user who has not signed in: no name, no roles.
    /// </summary>
    [Serializable]
    public class UnauthenticatedPrincipal : IPrincipal
    {
        private readonly UnauthenticatedIdentity identity = new UnauthenticatedIdentity();

        /// <summary>Gets the (unauthenticated) identity.</summary>
        public IIdentity Identity
        {
            get { return identity; }
        }

        /// <summary>Always false: an anonymous user has no roles.</summary>
        public bool IsInRole(string role)
        {
            return false;
        }
    }

    /// <summary>
    /// The identity of a user who has not signed in.
    /// </summary>
    [Serializable]
    public class UnauthenticatedIdentity : IIdentity
    {
        /// <summary>Gets the authentication type (none).</summary>
        public string AuthenticationType
        {
            get { return string.Empty; }
        }

        /// <summary>Always false.</summary>
        public bool IsAuthenticated
        {
            get { return false; }
        }

        /// <summary>Gets the (empty) name.</summary>
        public string Name
        {
            get { return string.Empty; }
        }
    }
}
