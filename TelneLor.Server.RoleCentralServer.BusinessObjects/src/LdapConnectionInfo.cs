using TelneLor.Server.LDAP;
using System;
using System.Linq;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// Contains required properties to connect to and authenticate on LDAP server
    /// </summary>
    [Serializable]
    public class LdapConnectionInfo
    {
        /// <summary>
        /// IP Address or FQDN of LDAP server
        /// </summary>
        public string Host { get; set; }
        /// <summary>
        /// Port on which LDAP server is listening
        /// </summary>
        public ushort Port { get; set; }
        /// <summary>
        /// Namespace for LDAP queries
        /// </summary>
        public string BaseDN { get; set; }
        /// <summary>
        /// LDAP login
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// LDAP password
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// See <see cref="SecurityLayerType"/>
        /// </summary>
        public SecurityLayerType LayerSecurity { get; set; }
        /// <summary>
        /// Converts current <see cref="LdapConnectionInfo"/> class instance to <see cref="ILDAPSource"/>
        /// </summary>
        public ILDAPSource ToILDAPSource()
        {
            // Any value other than LDAPS or StartTLS, including undefined enum values, gives an
            // unencrypted connection.
            LDAPSecurityLayerType type;
            switch (this.LayerSecurity)
            {
                case SecurityLayerType.LDAPS:
                    type = LDAPSecurityLayerType.LDAPS;
                    break;
                case SecurityLayerType.StartTLS:
                    type = LDAPSecurityLayerType.StartTLS;
                    break;
                default:
                    type = LDAPSecurityLayerType.None;
                    break;
            }
            // A null password stays null instead of becoming an empty secure string.
            var result = new LDAPSource(this.Host, (ushort?)this.Port, this.BaseDN, this.Username,
                (this.Password == null) ? null : this.Password.ToSecureString(), type, null);
            return result;
        }

        /// <summary>
        /// Layer security type for LDAP client
        /// </summary>
        public enum SecurityLayerType
        {
            /// <summary>
            /// Unsecure
            /// </summary>
            None = 0,
            /// <summary>
            /// Unsecure connection with attempt to upgrade connection to secure one with StartTLS
            /// </summary>
            StartTLS = 1,
            /// <summary>
            /// Secure connection from start
            /// </summary>
            LDAPS = 2
        }
    }
}
