/*
 * Hooks a process-wide ServicePointManager callback that rejects a remote certificate when there
 * is any SSL policy error or when the certificate has expired. Load and Unload must be paired:
 * each Load adds the handler again, and Unload removes only one registration.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation
{
    internal static class WcfClientCertificateValidator
    {
        public static void Load()
        {
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
        }

        public static void Unload()
        {
            ServicePointManager.ServerCertificateValidationCallback -= ValidateRemoteCertificate;
        }

        private static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors policyErrors)
        {
            if (policyErrors != SslPolicyErrors.None)
            {
                return false;
            }

            // The expiration string is parsed with the current culture and compared against local
            // time.
            var expDate = DateTime.Parse(cert.GetExpirationDateString());
            if (DateTime.Now > expDate)
            {
                return false;
            }

            return true;
        }
    }
}
