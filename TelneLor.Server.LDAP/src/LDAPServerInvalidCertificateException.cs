/*
 * Signals that LDAPProtocolsDriver rejected a server certificate because neither SecurityHelper
 * nor the caller's callback accepted it, and carries that certificate to the handler.
 * GetObjectData does not write Certificate and the serialization constructor does not read it, so
 * a deserialized instance has it null.
 */
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System;

namespace TelneLor.Server.LDAP
{
    [Serializable]
    public class LDAPServerInvalidCertificateException : Exception, ISerializable
    {
        #region Members

        public X509Certificate Certificate { get; private set; }

        #endregion Members

        #region Constructors

        public LDAPServerInvalidCertificateException (X509Certificate cert)
            : base("Server certificate is not trusted.")
        {
            Certificate = cert;
        }

        protected LDAPServerInvalidCertificateException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        #endregion Constructors
        #region ISerializable Members

        public override void GetObjectData (SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #endregion
    }
}
