/*
 * Serializable identity that carries a user's authentication details across the data portal, built
 * only from an IdentityBase whose runtime type carries AuthenticationSecurityAttribute. The
 * constructor copies that identity's login, administrator flag, password-change data, result code,
 * user ID and host details and marks itself authenticated. Name returns LoginName and
 * AuthenticationType is the fixed string Custom. The portal classes cast principal identities to
 * this type to read IsAdministrator.
 */
namespace TelneLor.Server.BusinessObjects
{
    using System;
    using System.Linq;

    using Csla.Server;
    using TelneLor.Server.Interfaces;

    using IIdentity = System.Security.Principal.IIdentity;

    [Serializable]
    public sealed class ServerIdentity : MarshalByRefObject, IIdentity
    {
        public bool IsAuthenticated { get; private set; }

        public string AuthenticationType
        {
            get
            {
                return "Custom";
            }
        }

        public string Name
        {
            get
            {
                return this.LoginName;
            }
        }

        internal AuthenticationResultCode ResultCode { get; private set; }

        internal Guid UserId { get; private set; }

        internal string HostName { get; private set; }

        internal Version HostVersion { get; private set; }

        internal Type IdentityType { get; private set; }

        internal DateTime LastPasswordChange { get; set; }

        internal bool IsAdministrator { get; set; }

        internal bool RequiredPasswordChange { get; set; }

        internal string LoginName { get; set; }

        internal ServerIdentity(IdentityBase identity)
        {
            // The attribute is looked up on the concrete runtime type, and a failure throws before
            // any value is copied.
            if (!Attribute.GetCustomAttributes(identity.GetType()).Any(a => a is AuthenticationSecurityAttribute))
            {
               throw new UnauthorizedAccessException("Unsecured IdentityType");
            }

            this.LastPasswordChange = identity.LastPasswordChange;
            this.IsAdministrator = identity.IsAdministrator;
            this.RequiredPasswordChange = identity.RequiredPasswordChange;
            this.LoginName = identity.LoginName;
            this.ResultCode = identity.ResultCode;
            this.UserId = identity.UserId;
            // Every instance that passes the attribute check reports IsAuthenticated as true.
            this.IsAuthenticated = true;
            this.HostName = identity.HostName;
            this.HostVersion = identity.HostVersion;
            // IdentityType keeps the concrete type of the source identity, not IdentityBase.
            this.IdentityType = identity.GetType();
        }
   }
}
