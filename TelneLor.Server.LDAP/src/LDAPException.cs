using System;

namespace TelneLor.Server.LDAP
{
    /// <summary>
    /// Error raised by the LDAP drivers. LDAPErrorCode names the LDAP result code the failure maps
    /// to; a failure without a known code is reported as LDAP_OTHER.
    /// </summary>
    [Serializable]
    public class LDAPException : Exception
    {
        private const ushort OtherErrorCode = 80;
        private const string OtherErrorName = "LDAP_OTHER";

        public LDAPExceptionInfo LDAPErrorCode { get; private set; }

        public LDAPException(string message)
            : base(message)
        {
            LDAPErrorCode = new LDAPExceptionInfo(OtherErrorCode, OtherErrorName, message);
        }

        public LDAPException(Exception innerException)
            : base(innerException.Message, innerException)
        {
            LDAPErrorCode = new LDAPExceptionInfo(OtherErrorCode, OtherErrorName, innerException.Message);
        }

        public LDAPException(LDAPExceptionInfo info, Exception innerException)
            : base(string.Format("{0}: {1}", info.Name, info.Description), innerException)
        {
            LDAPErrorCode = info;
        }
    }
}
