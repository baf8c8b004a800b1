/*
 * Holds the connection settings for an LDAP server and fills in defaults for any that are missing:
 * no security layer, Negotiate authentication, and a port chosen from the security layer.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.LDAP
{
    using System.Security;

    public class LDAPSource : ILDAPSource
    {
        private static readonly ISWLogger _log = new SWLogger();
        /// <summary>
        /// Ports used when none is given: 636 for LDAPS and 389 otherwise, including StartTLS.
        /// </summary>
        private static readonly ushort defaultPort = 389;
        private static readonly ushort defaultSecurePort = 636;

        public string Name { get; set; }

        public string Host { get; set; }

        public ushort Port { get; set; }

        public string BaseDN { get; set; }

        public string Username { get; set; }

        public SecureString Password { get; set; }

        public LDAPSecurityLayerType SecurityLayerType { get; set; }

        public LDAPAuthenticationType AuthenticationType { get; set; }

        /// <summary>
        /// Passes only nulls, giving None, Negotiate, port 389, and a null host, base DN and
        /// credentials.
        /// </summary>
        public LDAPSource() : this(null, null, null, null, null, null, null)
        {
        }

        public LDAPSource(string host, ushort? port, string baseDN, string username, SecureString password, LDAPSecurityLayerType? secType, LDAPAuthenticationType? authType)
        {
            if(!secType.HasValue)
                secType = LDAPSecurityLayerType.None;

            if(!authType.HasValue)
                authType = LDAPAuthenticationType.Negotiate;

            // The security layer default above must be resolved first because the port depends on
            // it; for example, a null port with LDAPS gives 636, and a null port with StartTLS
            // gives 389.
            if(!port.HasValue)
                port = secType == LDAPSecurityLayerType.LDAPS ? defaultSecurePort : defaultPort;

            Host = host;
            Port = port.Value;
            BaseDN = baseDN;
            Username = username;
            Password = password;
            SecurityLayerType = secType.Value;
            AuthenticationType = authType.Value;
        }

        /// <summary>
        /// The password is written as asterisks and never read, and Name is not included.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Source: (host: '{0}'," +
                "port: '{1}'," +
                "baseDN: '{2}'," +
                "username: '{3}'," +
                "password: ******," +
                "secType: '{4}'," +
                "authType: '{5}')", Host, Port, BaseDN, Username, SecurityLayerType, AuthenticationType);
        }
    }
}
