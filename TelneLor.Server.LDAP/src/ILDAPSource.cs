namespace TelneLor.Server.LDAP
{
    using System.Security;

    /// <summary>
    /// The security layer which LDAP is running on.
    /// </summary>
    public enum LDAPSecurityLayerType
    {
        /// <summary>
        /// LDAP
        /// </summary>
        None,

        /// <summary>
        /// LDAP with TLS
        /// </summary>
        StartTLS,

        /// <summary>
        /// LDAP over TLS
        /// </summary>
        LDAPS
    }

    /// <summary>
    /// The active directory bind type.
    /// </summary>
    public enum LDAPAuthenticationType
    {
        /// <summary>
        /// Use the Microsoft Windows NT LAN Manager authentication protocol to perform authenticated client/server authentication.
        /// </summary>
        Negotiate = 0,

        /// <summary>
        /// Bind anonymously.
        /// </summary>
        Anonymous = 1,

        /// <summary>
        /// Use basic clear-text authentication.
        /// </summary>
        Basic = 2
    }

    /// <summary>
    /// Connection settings for a directory server; the password is held as a SecureString.
    /// </summary>
    public interface ILDAPSource
    {
		/// <summary>
		/// Name or address of the directory server.
		/// </summary>
		string Host { get; set; }
        /// <summary>
        /// When a source is built without a port, it defaults to 636 for LDAPS and 389 otherwise.
        /// </summary>
        ushort Port { get; set; }
        /// <summary>
        /// Distinguished name that searches are rooted at.
        /// </summary>
        string BaseDN { get; set; }
        string Username { get; set; }
        SecureString Password { get; set; }
        /// <summary>
        /// LDAPS changes the default port; StartTLS keeps the plain port.
        /// </summary>
        LDAPSecurityLayerType SecurityLayerType { get; set; }
        /// <summary>
        /// With Anonymous, no credentials are needed for the bind.
        /// </summary>
        LDAPAuthenticationType AuthenticationType { get; set; }
    }
}
