using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Mono.Security.X509.Extensions;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common
{
    /// <summary>
    /// Creates the server's self-signed certificate, keeps it in the machine's certificate stores
    /// and binds it to HTTPS ports.
    /// Binding here is this platform's way of giving a port its certificate (what http.sys does
    /// on Windows): the HTTP listener of a port takes the certificate from
    /// &lt;ApplicationData&gt;/.mono/httplistener/&lt;port&gt;.cer and its private key from &lt;port&gt;.pvk.
    /// The private key of a certificate added to the personal store is kept in the machine's key
    /// store, in the key container this platform's certificate store looks up for the certificate
    /// (the hex of the certificate's signature hash), so the store hands the certificate back with
    /// its key and a later binding can write the key out. A certificate added to the root store
    /// is also made a trusted root of this platform's TLS, as the root store is on Windows.
    /// </summary>
    public static class CertManagement
    {
        /// <summary>
        /// Organization written into every certificate this class creates; it tells a generated
        /// certificate from one somebody else bound to a port.
        /// </summary>
        private const string GeneratedCertificateOrganization = "TelneLor Server";

        private const int KeySize = 2048;
        private const int ValidityYears = 20;
        private const string ServerAuthenticationPurpose = "1.3.6.1.5.5.7.3.1";
        private const string ClientAuthenticationPurpose = "1.3.6.1.5.5.7.3.2";

        /// <summary>
        /// Folder where the HTTP listener looks for the certificate files of its ports.
        /// </summary>
        private static string BindingFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
            }
        }

        #region Creation

        /// <summary>
        /// Creates a self-signed certificate for the host, with its private key, valid for server
        /// and client authentication. Returns null when creation fails.
        /// </summary>
        public static X509Certificate2 CreateCert(string hostName, ISWLogger logger)
        {
            try
            {
                string commonName = string.IsNullOrEmpty(hostName) ? "localhost" : hostName;
                string distinguishedName = string.Format("CN={0}, O={1}", commonName, GeneratedCertificateOrganization);

                using (var rsa = new RSACryptoServiceProvider(KeySize))
                {
                    byte[] serialNumber = new byte[16];
                    using (var random = RandomNumberGenerator.Create())
                    {
                        random.GetBytes(serialNumber);
                    }
                    // A positive serial number: the high bit of the first byte is cleared.
                    serialNumber[0] &= 0x7F;

                    var builder = new Mono.Security.X509.X509CertificateBuilder(3);
                    builder.SerialNumber = serialNumber;
                    builder.IssuerName = distinguishedName;
                    builder.SubjectName = distinguishedName;
                    builder.NotBefore = DateTime.UtcNow.AddDays(-1);
                    builder.NotAfter = DateTime.UtcNow.AddYears(ValidityYears);
                    builder.SubjectPublicKey = rsa;
                    builder.Hash = "SHA256";

                    var keyUsage = new ExtendedKeyUsageExtension();
                    keyUsage.KeyPurpose.Add(ServerAuthenticationPurpose);
                    keyUsage.KeyPurpose.Add(ClientAuthenticationPurpose);
                    builder.Extensions.Add(keyUsage);
                    builder.Extensions.Add(new SubjectAltNameExtension(null, new[] { commonName }, null, null));

                    byte[] rawData = builder.Sign(rsa);

                    // A PKCS#12 blob carries the certificate together with its key, so the
                    // returned certificate has its private key on every platform.
                    var pkcs12 = new Mono.Security.X509.PKCS12();
                    string password = Guid.NewGuid().ToString("N");
                    pkcs12.Password = password;
                    pkcs12.AddCertificate(new Mono.Security.X509.X509Certificate(rawData));
                    pkcs12.AddPkcs8ShroudedKeyBag(rsa);

                    var certificate = new X509Certificate2(pkcs12.GetBytes(), password,
                        X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);

                    logger.InfoFormat("CertManagement - Certificate [{0}] created for host [{1}].", certificate.Thumbprint, commonName);
                    return certificate;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("CertManagement - Exception caught during certificate creation. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// True for a self-signed certificate whose subject names the organization written by
        /// CreateCert.
        /// </summary>
        public static bool IsCertificateGeneratedByTelneLor(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return false;
            }

            bool isSelfSigned = string.Equals(certificate.Subject, certificate.Issuer, StringComparison.OrdinalIgnoreCase);
            string organization = "O=" + GeneratedCertificateOrganization;
            bool hasOrganization = certificate.SubjectName.Decode(X500DistinguishedNameFlags.UseNewLines)
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(x => string.Equals(x.Trim(), organization, StringComparison.OrdinalIgnoreCase));

            return isSelfSigned && hasOrganization;
        }

        #endregion

        #region Stores

        /// <summary>
        /// Returns the store's certificates with the thumbprint; the collection is empty when there
        /// are none or the thumbprint is empty.
        /// </summary>
        public static X509Certificate2Collection GetCertificatesByThumbprint(string thumbprint, StoreName storeName, StoreLocation storeLocation)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                return new X509Certificate2Collection();
            }

            var store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                return store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
            }
            catch (CryptographicException)
            {
                // A store that does not exist holds no certificate.
                return new X509Certificate2Collection();
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Looks for the thumbprint in every store of the current user and of the machine; null
        /// when no store holds it.
        /// </summary>
        public static X509Certificate2 FindCertificateEverywhereByThumbprint(string thumbprint)
        {
            foreach (StoreLocation storeLocation in new[] { StoreLocation.LocalMachine, StoreLocation.CurrentUser })
            {
                foreach (StoreName storeName in Enum.GetValues(typeof(StoreName)))
                {
                    var certificates = GetCertificatesByThumbprint(thumbprint, storeName, storeLocation);
                    if (certificates.Count > 0)
                    {
                        return certificates[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the certificate to the store. Adding one with its private key to the personal store
        /// also keeps the key in the machine's key store.
        /// </summary>
        public static void AddCert(X509Certificate2 certificate, StoreName storeName, StoreLocation storeLocation, ISWLogger logger)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            var store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
                logger.InfoFormat("CertManagement - Certificate [{0}] added to store {1}/{2}.", certificate.Thumbprint, storeLocation, storeName);
            }
            finally
            {
                store.Close();
            }

            if (storeName == StoreName.My && certificate.HasPrivateKey)
            {
                KeepPrivateKey(certificate, storeLocation, logger);
            }

            if (storeName == StoreName.Root)
            {
                TrustedRoots(storeLocation).Import(new Mono.Security.X509.X509Certificate(certificate.RawData));
            }
        }

        /// <summary>
        /// Removes the certificate from the store; removing it from the personal store also drops
        /// its kept private key.
        /// </summary>
        public static void DeleteCert(X509Certificate2 certificate, StoreName storeName, StoreLocation storeLocation, ISWLogger logger)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            var store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                foreach (X509Certificate2 found in store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false))
                {
                    store.Remove(found);
                }
                logger.InfoFormat("CertManagement - Certificate [{0}] removed from store {1}/{2}.", certificate.Thumbprint, storeLocation, storeName);
            }
            finally
            {
                store.Close();
            }

            if (storeName == StoreName.My)
            {
                DropPrivateKey(certificate, storeLocation, logger);
            }

            if (storeName == StoreName.Root)
            {
                TrustedRoots(storeLocation).Remove(new Mono.Security.X509.X509Certificate(certificate.RawData));
            }
        }

        /// <summary>
        /// The trusted roots this platform's TLS checks a server's certificate against (what the
        /// root store is for SChannel on Windows); the root store above does not reach them.
        /// </summary>
        private static Mono.Security.X509.X509Store TrustedRoots(StoreLocation storeLocation)
        {
            return (storeLocation == StoreLocation.LocalMachine ? Mono.Security.X509.X509StoreManager.NewLocalMachine : Mono.Security.X509.X509StoreManager.NewCurrentUser).TrustedRoot;
        }

        #endregion

        #region Port bindings

        /// <summary>
        /// True when a certificate is bound to the port; the thumbprint is then that certificate's.
        /// </summary>
        public static bool TryGetCertBindedToPort(int port, ISWLogger logger, out string thumbprint)
        {
            thumbprint = null;
            string certificateFile = GetCertificateFile(port);

            if (!File.Exists(certificateFile))
            {
                logger.DebugFormat("CertManagement - No certificate is bound to port [{0}].", port);
                return false;
            }

            try
            {
                using (var certificate = new X509Certificate2(File.ReadAllBytes(certificateFile)))
                {
                    thumbprint = certificate.Thumbprint;
                }
                logger.DebugFormat("CertManagement - Certificate [{0}] is bound to port [{1}].", thumbprint, port);
                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("CertManagement - Certificate bound to port [{0}] could not be read. Exception message: {1}", port, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Binds the certificate with the thumbprint, taken from the machine's personal store with
        /// its private key, to the port. Returns false when the certificate or its key is missing.
        /// </summary>
        public static bool AddSslBindingByThumbprint(string thumbprint, int port, ISWLogger logger)
        {
            try
            {
                var certificates = GetCertificatesByThumbprint(thumbprint, StoreName.My, StoreLocation.LocalMachine);
                if (certificates.Count == 0)
                {
                    logger.ErrorFormat("CertManagement - Certificate [{0}] not found in the personal store; port [{1}] is not bound.", thumbprint, port);
                    return false;
                }

                X509Certificate2 certificate = certificates[0];
                RSA privateKey = certificate.HasPrivateKey ? certificate.PrivateKey as RSA : OpenPrivateKey(certificate, StoreLocation.LocalMachine);
                if (privateKey == null)
                {
                    logger.ErrorFormat("CertManagement - Private key of certificate [{0}] not found; port [{1}] is not bound.", thumbprint, port);
                    return false;
                }

                Directory.CreateDirectory(BindingFolder);
                File.WriteAllBytes(GetCertificateFile(port), certificate.RawData);
                var pvk = new Mono.Security.Authenticode.PrivateKey();
                pvk.RSA = privateKey;
                pvk.Save(GetPrivateKeyFile(port));

                logger.InfoFormat("CertManagement - Certificate [{0}] bound to port [{1}].", thumbprint, port);
                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("CertManagement - Exception caught during binding certificate [{0}] to port [{1}]. Exception message: {2}, Stack trace: {3}", thumbprint, port, ex.Message, ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Removes the port's certificate binding, the way the port's binding is deleted on Windows:
        /// whatever certificate the port holds. The thumbprint names the certificate expected
        /// there and is logged. Returns true when a binding was removed.
        /// </summary>
        public static bool RemoveSslBindingByThumbprint(string thumbprint, int port, ISWLogger logger)
        {
            string boundThumbprint;
            if (!TryGetCertBindedToPort(port, logger, out boundThumbprint))
            {
                return false;
            }

            try
            {
                File.Delete(GetCertificateFile(port));
                File.Delete(GetPrivateKeyFile(port));
                logger.InfoFormat("CertManagement - Binding of certificate [{0}] removed from port [{1}] (certificate asked for: [{2}]).", boundThumbprint, port, thumbprint);
                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("CertManagement - Exception caught during removing binding from port [{0}]. Exception message: {1}", port, ex.Message);
                return false;
            }
        }

        #endregion

        #region Private methods

        private static string GetCertificateFile(int port)
        {
            return Path.Combine(BindingFolder, port + ".cer");
        }

        private static string GetPrivateKeyFile(int port)
        {
            return Path.Combine(BindingFolder, port + ".pvk");
        }

        private static CspParameters GetKeyContainer(X509Certificate2 certificate, StoreLocation storeLocation)
        {
            var parameters = new CspParameters();
            parameters.KeyContainerName = BitConverter.ToString(new Mono.Security.X509.X509Certificate(certificate.RawData).Hash).Replace("-", string.Empty);
            if (storeLocation == StoreLocation.LocalMachine)
            {
                parameters.Flags = CspProviderFlags.UseMachineKeyStore;
            }
            return parameters;
        }

        private static void KeepPrivateKey(X509Certificate2 certificate, StoreLocation storeLocation, ISWLogger logger)
        {
            try
            {
                var privateKey = (RSA)certificate.PrivateKey;
                using (var container = new RSACryptoServiceProvider(GetKeyContainer(certificate, storeLocation)))
                {
                    // The key is imported before it is persisted; persisting first would keep the
                    // key the container generated itself.
                    container.ImportParameters(privateKey.ExportParameters(true));
                    container.PersistKeyInCsp = true;
                }
                logger.DebugFormat("CertManagement - Private key of certificate [{0}] kept in the key store.", certificate.Thumbprint);
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("CertManagement - Private key of certificate [{0}] could not be kept. Exception message: {1}", certificate.Thumbprint, ex.Message);
            }
        }

        private static RSA OpenPrivateKey(X509Certificate2 certificate, StoreLocation storeLocation)
        {
            try
            {
                var parameters = GetKeyContainer(certificate, storeLocation);
                parameters.Flags |= CspProviderFlags.UseExistingKey;
                return new RSACryptoServiceProvider(parameters);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        private static void DropPrivateKey(X509Certificate2 certificate, StoreLocation storeLocation, ISWLogger logger)
        {
            using (var container = (RSACryptoServiceProvider)OpenPrivateKey(certificate, storeLocation))
            {
                if (container != null)
                {
                    container.PersistKeyInCsp = false;
                    container.Clear();
                    logger.DebugFormat("CertManagement - Private key of certificate [{0}] removed from the key store.", certificate.Thumbprint);
                }
            }
        }

        #endregion
    }
}
