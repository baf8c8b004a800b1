using System;
using System.Linq;

namespace TelneLor.Server.Common.Credentials
{
    /// <summary>
    /// Defines possible values for the CRED_PERSIST enumeration type
    /// used by the Credential Management API.
    /// </summary>
    /// <remarks>Documentation is taken from wincred.h.</remarks>
    internal enum CRED_PERSIST : UInt32
    {
        /// <summary>
        /// The credential persists for the life of the logon session. It will
        /// not be visible to other logon sessions of this same user. It will
        /// not exist after this user logs off and back on. 
        /// </summary>
        CRED_PERSIST_SESSION = 1,
        /// <summary>
        /// The credential persists for all subsequent logon sessions on this
        /// same computer. It is visible to other logon sessions of this same
        /// user on this same computer and not visible to logon sessions for
        /// this user on other computers.
        /// </summary>
        CRED_PERSIST_LOCAL_MACHINE = 2,
        /// <summary>
        /// The credential persists for all subsequent logon sessions on this
        /// same computer. It is visible to other logon sessions of this same
        /// use on this same computer and to logon sessions for this user on
        /// other computers.
        /// </summary>
        CRED_PERSIST_ENTERPRISE = 3
    }
}
