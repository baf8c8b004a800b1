/*
 * Extension helpers that convert between plain and secure strings and between the two X.509
 * certificate classes, plus a validation check that reports failure as false instead of throwing.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace TelneLor.Server.LDAP
{
    public static class SecurityHelper
    {
        private static readonly ISWLogger _log = new SWLogger();

        public static SecureString ToSecureString(this string str)
        {
            var secureStr = new SecureString();

            // A null str throws here; an empty one yields an empty SecureString.
            foreach(var c in str.ToCharArray())
            {
                secureStr.AppendChar(c);
            }

            return secureStr;
        }

        public static string ToUnSecureString(this SecureString secureStr)
        {
            IntPtr unmanagedStr = IntPtr.Zero;
            try
            {
                // Copies the secret into unmanaged memory as UTF-16; the finally block zeroes and
                // frees that copy even if reading it back fails.
                unmanagedStr = Marshal.SecureStringToGlobalAllocUnicode(secureStr);
                return Marshal.PtrToStringUni(unmanagedStr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedStr);
            }
        }

        public static X509Certificate2 ToVersion2(this X509Certificate cert)
        {
            // Both conversions rebuild the certificate from its raw encoded bytes, so the result
            // is a new object that carries no private key.
            return new X509Certificate2(cert.GetRawCertData());
        }

        public static X509Certificate ToVersion1(this X509Certificate2 cert)
        {
            return new X509Certificate(cert.RawData);
        }

        public static bool ValidateX509Certificate(X509Certificate cert)
        {
            return ValidateX509Certificate(cert.ToVersion2());
        }

        public static bool ValidateX509Certificate(X509Certificate2 cert)
        {
            try
            {
                // Verify checks the chain under the default policy; a CryptographicException is
                // logged as a warning and treated as invalid.
                return cert.Verify();
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                _log.Warn("Exception occured during certificate validation.", ex);
                return false;
            }
        }
    }
}
