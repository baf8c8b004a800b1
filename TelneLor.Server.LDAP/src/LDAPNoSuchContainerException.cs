using System;

namespace TelneLor.Server.LDAP
{
    /// <summary>
    /// Raised by the membership searches when the group whose members are asked for is not found
    /// in the directory.
    /// </summary>
    [Serializable]
    public class LDAPNoSuchContainerException : LDAPException
    {
        public LDAPNoSuchContainerException(string message)
            : base(message)
        {
        }
    }
}
