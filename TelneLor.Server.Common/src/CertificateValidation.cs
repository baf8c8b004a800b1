using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common
{
    /// <summary>
    /// Finds, imports and removes certificates in the machine's stores, judges server
    /// certificates met on TLS connections, and derives the pairing password of a certificate.
    /// </summary>
    public static class CertificateValidation
    {
        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// Number of hexadecimal characters of the certificate digest that make up a pairing
        /// password.
        /// </summary>
        private const int PairingPasswordLength = 16;

        /// <summary>
        /// This server's own certificate: the one whose thumbprint the General_CertificateThumbprint
        /// setting holds, taken from the local machine's personal store, where it is kept with its
        /// private key. Null when the setting is empty or the store lacks the certificate.
        /// </summary>
        public static X509Certificate2 CurrentServerCertificate
        {
            get
            {
                string thumbprint = ServiceProvider.ServiceProvider.GetOrRegisterObject<ServerSettings>().CurrentCertificateThumbprint;
                if (string.IsNullOrEmpty(thumbprint))
                {
                    log.Warn("No server certificate thumbprint is configured.");
                    return null;
                }

                return GetCertificateByThumbprint(thumbprint, StoreName.My, StoreLocation.LocalMachine);
            }
        }

        /// <summary>
        /// Returns the certificate with the given thumbprint from the store, or null when the store
        /// holds none.
        /// </summary>
        public static X509Certificate2 GetCertificateByThumbprint(string thumbprint, StoreName storeName, StoreLocation storeLocation)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                return null;
            }

            X509Store store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                if (found.Count == 0)
                {
                    log.DebugFormat("Certificate [{0}] not found in store {1}/{2}.", thumbprint, storeLocation, storeName);
                    return null;
                }

                return found[0];
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Adds the certificate to the store; a certificate already there is left as it is.
        /// </summary>
        public static void ImportCertificate(X509Certificate2 certificate, StoreName storeName, StoreLocation storeLocation)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            X509Store store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
                log.InfoFormat("Certificate [{0}] imported into store {1}/{2}.", certificate.Thumbprint, storeLocation, storeName);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Removes every certificate with the given thumbprint from the store.
        /// </summary>
        public static void DeleteCertificateByThumbprint(string thumbprint, StoreName storeName, StoreLocation storeLocation)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                return;
            }

            X509Store store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                foreach (X509Certificate2 certificate in found)
                {
                    store.Remove(certificate);
                }
                log.InfoFormat("{0} certificate(s) with thumbprint [{1}] removed from store {2}/{3}.", found.Count, thumbprint, storeLocation, storeName);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Judges the server certificate at the start of the chain.
        /// </summary>
        public static bool VerifyServerCertificate(X509Chain chain)
        {
            if (chain == null || chain.ChainElements.Count == 0)
            {
                return false;
            }

            return VerifyServerCertificate(chain.ChainElements[0].Certificate);
        }

        /// <summary>
        /// A server certificate is trusted while it is within its validity period and either the
        /// certificate itself is in a trusted people store or the root store of this machine, where
        /// the user's choice and pairing put it, or its chain builds to a trusted root.
        /// </summary>
        public static bool VerifyServerCertificate(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return false;
            }

            DateTime now = DateTime.Now;
            if (now < certificate.NotBefore || now > certificate.NotAfter)
            {
                log.WarnFormat("Server certificate [{0}] is outside its validity period ({1} - {2}).", certificate.Thumbprint, certificate.NotBefore, certificate.NotAfter);
                return false;
            }

            if (IsInStore(certificate, StoreName.TrustedPeople, StoreLocation.CurrentUser) ||
                IsInStore(certificate, StoreName.TrustedPeople, StoreLocation.LocalMachine) ||
                IsInStore(certificate, StoreName.Root, StoreLocation.LocalMachine))
            {
                return true;
            }

            using (X509Chain chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                bool built = chain.Build(certificate);
                if (!built)
                {
                    log.WarnFormat("Server certificate [{0}] is not trusted: {1}", certificate.Thumbprint,
                        string.Join("; ", chain.ChainStatus.Select(status => status.StatusInformation)));
                }
                return built;
            }
        }

        /// <summary>
        /// Pairing password of the certificate with the given thumbprint: the first hexadecimal
        /// characters of the SHA-256 digest of the upper-case thumbprint. Null for no thumbprint.
        /// </summary>
        public static string ComputeCertificatePassword(string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                return null;
            }

            using (SHA256 sha = SHA256.Create())
            {
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(thumbprint.Trim().ToUpperInvariant()));
                StringBuilder password = new StringBuilder();
                foreach (byte value in digest)
                {
                    password.Append(value.ToString("X2"));
                }
                return password.ToString(0, PairingPasswordLength);
            }
        }

        /// <summary>
        /// Pairing password of the certificate; null for no certificate.
        /// </summary>
        public static string ComputeCertificatePassword(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return null;
            }

            return ComputeCertificatePassword(certificate.Thumbprint);
        }

        private static bool IsInStore(X509Certificate2 certificate, StoreName storeName, StoreLocation storeLocation)
        {
            try
            {
                return GetCertificateByThumbprint(certificate.Thumbprint, storeName, storeLocation) != null;
            }
            catch (CryptographicException ex)
            {
                log.DebugFormat("Store {0}/{1} could not be read: {2}", storeLocation, storeName, ex.Message);
                return false;
            }
        }
    }
}
