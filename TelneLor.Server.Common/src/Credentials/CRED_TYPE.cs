using System.Linq;

namespace TelneLor.Server.Common.Credentials
{
    /// <summary>
    /// Defines the values that can be used to set the type of a credential
    /// using the Credential Management API.
    /// </summary>
    /// <remarks>Documentation is taken from wincred.h.</remarks>
    internal enum CRED_TYPE : uint
    {
        /// <summary>
        /// Indicates that the credential is a generic credential. The
        /// credential will not be used by any particular authentication
        /// package. The credential will be stored securely but has no other
        /// significant characteristics.
        /// </summary>
        CRED_TYPE_GENERIC = 1,
        /// <summary>
        /// Indicates that the credential is a password credential and is
        /// specific to Microsoft's authentication packages. The NTLM, Kerberos,
        /// and Negotiate authentication packages will automatically use this
        /// credential when connecting to the named target.
        /// </summary>
        CRED_TYPE_DOMAIN_PASSWORD = 2,
        /// <summary>
        /// Indicates that the credential is a certificate credential and is
        /// specific to Microsoft's authentication packages. The Kerberos,
        /// Negotiate and Schannel authentication packages will automatically
        /// use this credential when connecting to the named target.
        /// </summary>
        CRED_TYPE_DOMAIN_CERTIFICATE = 3,
        /// <summary>
        /// Indicates that the credential is a password credential and is
        /// specific to Microsoft's authentication packages. The NTLM, Kerberos,
        /// and Negotiate authentication packages will automatically use this
        /// credential when connecting to the named target.
        /// </summary>
        CRED_TYPE_DOMAIN_VISIBLE_PASSWORD = 4,
    }
}
