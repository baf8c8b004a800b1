/*
 * Creates, stores and hands out a chain of X.509 certificates. A self-signed root CA is made
 * first, and master, install and per-agent unique certificates are signed with the root's private
 * key. GetOrCreateCertificate reuses a stored certificate of a type unless overwriting is asked
 * for or the requested subject differs; otherwise it generates a new one. X509CertificateGenerator
 * builds each certificate with Mono.Security and packs it into PKCS#12, and the result is stored
 * as PFX bytes with an empty password. The two remote commands run master or install creation
 * through the CSLA data portal and return only the public certificate bytes.
 */
using Csla;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using Mono.Security.X509.Extensions;
using Mono.Security;
using System;
using System.Collections;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using BO = Mono.Security.X509;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using TelneLor.Server.RoleCentralServer.Common;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    public static class UnattendedCertificateManager
    {
        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// Goes into the basic constraints extension, which only the root carries. A CA with path
        /// length 0 may sign end-entity certificates but no further CAs.
        /// </summary>
        private static readonly int certificatePathLengthConstrain = 0;
        /// <summary>
        /// RSA modulus size in bits for every certificate type except Unique.
        /// </summary>
        private static readonly int serverCertKeySize = 2048;
        /// <summary>
        /// Per-agent certificates use the same key size as the root, master and install certificates.
        /// </summary>
        private static readonly int uniqueCertKeySize = serverCertKeySize;
        /// <summary>
        /// Hash algorithm name handed to the Mono certificate builder for signing.
        /// </summary>
        private static readonly string certificateHash = "sha512";
        private static readonly string certificateOrganisation = CommonConstants.CertificateOrganizationName;

        private static readonly UnattendedCertificate.CertificateTypes Root = UnattendedCertificate.CertificateTypes.Root;
        private static readonly UnattendedCertificate.CertificateTypes Master = UnattendedCertificate.CertificateTypes.Master;
        private static readonly UnattendedCertificate.CertificateTypes Install = UnattendedCertificate.CertificateTypes.Install;
        private static readonly UnattendedCertificate.CertificateTypes Unique = UnattendedCertificate.CertificateTypes.Unique;

        /// <summary>
        /// Passes no parent, so the root is self-signed.
        /// </summary>
        public static UnattendedCertificate GetOrCreateRootCACertificate(bool overwritePrevious = false)
        {
            return GetOrCreateCertificate(Root, overwritePrevious: overwritePrevious);
        }

        /// <summary>
        /// Always gets the root first without overwriting it. overwritePrevious therefore
        /// regenerates only the master, which is then signed by the existing root.
        /// </summary>
        public static UnattendedCertificate GetOrCreateMasterCertificate(string subjectName = null, bool overwritePrevious = false)
        {
            UnattendedCertificate rootCA = GetOrCreateRootCACertificate();
            UnattendedCertificate masterCerificate = GetOrCreateCertificate(Master, subjectName, overwritePrevious, rootCA);
            return masterCerificate;
        }

        public static UnattendedCertificate GetOrCreateMasterCertificateRemote(bool overwritePrevious)
        {
            return GetOrCreateMasterCertificateRemoteCommand.GetOrCreateMasterCertificateRemote(overwritePrevious);
        }

        /// <summary>
        /// Same flow as the master certificate but for the Install type, and also signed by the
        /// root.
        /// </summary>
        public static UnattendedCertificate GetOrCreateInstallCertificate(string subjectName = null, bool overwritePrevious = false)
        {
            UnattendedCertificate rootCA = GetOrCreateRootCACertificate();
            UnattendedCertificate masterCerificate = GetOrCreateCertificate(Install, subjectName, overwritePrevious, rootCA);
            return masterCerificate;
        }

        public static UnattendedCertificate GetOrCreateInstallCertificateRemote(bool overwritePrevious)
        {
            return GetOrCreateInstallCertificateRemoteCommand.GetOrCreateInstallCertificateRemote(overwritePrevious);
        }


        /// <summary>
        /// Unique certificates are never looked up in storage, so each call generates and saves a
        /// new certificate record.
        /// </summary>
        public static UnattendedCertificate CreateUniqueCertificate(string subjectName)
        {
            UnattendedCertificate rootCA = GetOrCreateRootCACertificate();
            return GetOrCreateCertificate(Unique, subjectName, false, rootCA);
        }

        /// <summary>
        /// Decision trace: with nothing stored, a new record is generated. With a stored
        /// certificate, no subject and no overwrite, the stored one is returned. With a subject
        /// given, it is returned only if its subject matches; otherwise it is regenerated into the
        /// same record. With overwrite, it is always regenerated.
        /// </summary>
        private static UnattendedCertificate GetOrCreateCertificate(UnattendedCertificate.CertificateTypes certType, string subjectName = null, bool overwritePrevious = false, UnattendedCertificate parent = null)
        {
            // if creating Unique or Install or Master certificate non-root parent should be specified.
            if (certType != Root && parent == null)
            {
                throw new ArgumentNullException("parent", "for non-root (CA) certificate you need parent to sign it.");
            }

            UnattendedCertificate cert = null;
            if (certType != Unique)
            {
                cert = UnattendedCertificate.GetUnattendedCertificateByType(certType, true);
            }

            if (!overwritePrevious)
            {
                if (cert == null)
                {
                    cert = UnattendedCertificate.NewUnattendedCertificate(certType);
                }
                else if (subjectName != null)
                {
                    // The stored PFX was exported with an empty password, so it is loaded with
                    // one.
                    var x509cert = new X509Certificate2(cert.CertificateBytes, string.Empty, X509KeyStorageFlags.Exportable);

                    // Splits the distinguished name on ", " and reverses the parts so it matches
                    // FormatSubjectName's layout, e.g. "O=Org, CN=host" becomes "CN=host, O=Org".
                    string currentSubjectName = string.Join(", ", x509cert.SubjectName.Name.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries).Reverse());
                    // A non-root always has a parent here, so no " CA" suffix is added, e.g.
                    // "srv1" becomes "CN=srv1, O=<organisation>".
                    string newSubjectName = X509CertificateGenerator.FormatSubjectName(subjectName, parent == null);

                    log.InfoFormat("UnattendedCertificateManager: Validating Type: {2}, Current SubjectName '{0}', Provided Subject Name '{1}'", currentSubjectName, newSubjectName, certType);
                    // The comparison is ordinal and case-sensitive. On a mismatch, control falls
                    // through and a new certificate is generated into the existing record.
                    if (currentSubjectName.Equals(newSubjectName))
                    {
                        return cert;
                    }
                }
                else
                {
                    return cert;
                }
            }

            // Only reached as null when overwritePrevious is true and nothing is stored, since the
            // non-overwrite path already created a record.
            if (cert == null)
            {
                cert = UnattendedCertificate.NewUnattendedCertificate(certType);
            }

            int keySize = certType == Unique ? uniqueCertKeySize : serverCertKeySize;
            
            // The parent is loaded as exportable because the generator must export its private key
            // parameters to sign with them.
            var parentCert = parent == null ? null : new X509Certificate2(parent.CertificateBytes, string.Empty, X509KeyStorageFlags.Exportable);
            var generatedCert = X509CertificateGenerator.GenerateX509Certificate(keySize, subjectName, parentCert, certType == UnattendedCertificate.CertificateTypes.Unique);
            // Replaces the record's bytes in place with a PFX holding the new private key, using
            // an empty password.
            cert.CertificateBytes = generatedCert.Export(X509ContentType.Pfx, string.Empty);
            // Persists the record, so later non-overwrite calls for this type return it.
            cert.Save();

            return cert;
        }

        internal static class X509CertificateGenerator
        {
            /// <summary>
            /// Standard extended key usage OIDs for TLS server and TLS client authentication. Both
            /// are put into every generated certificate.
            /// </summary>
            private static string serverAuthOID = "1.3.6.1.5.5.7.3.1";
            private static string clientAuthOID = "1.3.6.1.5.5.7.3.2";

            /// <summary>
            /// Formats the subject, creates a fresh RSA key pair, and builds a v3 certificate. It
            /// signs the certificate with its own key (root) or the parent's key, then wraps it in
            /// a PKCS#12 blob and reloads that as an exportable X509Certificate2.
            /// </summary>
            public static X509Certificate2 GenerateX509Certificate(int keySize, string subjectName = null, X509Certificate2 parent = null, bool isAgentUnique = false)
            {
                try
                {
                    // The CA flag is parent == null, so only self-signed certificates get the "
                    // CA" suffix.
                    subjectName = FormatSubjectName(subjectName, parent == null);

                    log.DebugFormat("X509CertificateGenerator: Generating certificate for {0}", subjectName);
                    var rsa = new RSACryptoServiceProvider(keySize);
                    RSACryptoServiceProvider parentKeyProvider = null;

                    if (parent != null)
                    {
                        log.Debug("X509CertificateGenerator: Transforming parent private key provider.");
                        // The parent's private key is copied into a new provider used for signing.
                        // The parent must carry an RSA private key, or the copy fails and the
                        // error is logged and rethrown.
                        parentKeyProvider = new RSACryptoServiceProvider();
                        var parentprovider = parent.PrivateKey as RSACryptoServiceProvider;
                        var parentparameters = parentprovider.ExportParameters(true);
                        parentKeyProvider.ImportParameters(parentparameters);
                    }

                    var basicConstraints = new BasicConstraintsExtension();
                    basicConstraints.PathLenConstraint = certificatePathLengthConstrain;
                    // True only for the self-signed root, and the extension itself is added only
                    // for the root.
                    basicConstraints.CertificateAuthority = parent == null;

                    var extKeyUsage = new ExtendedKeyUsageExtension();
                    extKeyUsage.KeyPurpose.Add(serverAuthOID);
                    extKeyUsage.KeyPurpose.Add(clientAuthOID);

                    // The root is its own issuer. Otherwise the parent's subject is reordered
                    // exactly as in GetOrCreateCertificate.
                    string issuerName = parent == null ? subjectName : string.Join(", ", parent.SubjectName.Name.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries).Reverse());
                    var certificateBuilder = new BO.X509CertificateBuilder(3);
                    
                    // Serials end in 2 for per-agent certificates and in 1 for all others.
                    certificateBuilder.SerialNumber = GenerateSerialNumber(isAgentUnique ? (byte) 2 : (byte) 1);
                    certificateBuilder.IssuerName = issuerName;
                    certificateBuilder.SubjectName = subjectName;
                    // Validity starts a day in the past in local time and lasts a thousand years.
                    certificateBuilder.NotBefore = DateTime.Now.AddDays(-1);
                    certificateBuilder.NotAfter = DateTime.Now.AddYears(1000);
                    certificateBuilder.SubjectPublicKey = rsa;
                    certificateBuilder.Hash = certificateHash;
                    certificateBuilder.Extensions.Add(extKeyUsage);

                    if (parent == null)
                    {
                        certificateBuilder.Extensions.Add(basicConstraints);
                    }

                    log.DebugFormat("X509CertificateGenerator: {0} Signing.", parent == null ? "Self" : "Parent");
                    byte[] rawcert = certificateBuilder.Sign((parent == null) ? rsa : parentKeyProvider);
                    // A random ten-character password protects only this temporary PKCS#12 blob;
                    // callers re-export it with an empty password.
                    string certificatePassword = StringHelpers.GetRandomKey(10, "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
                    var pfxFile = new BO.PKCS12();
                    pfxFile.Password = certificatePassword;

                    var attributes = GetAttributes();
                    log.DebugFormat("X509CertificateGenerator: Adding to PKCS12 container.");
                    // The same local key id attributes go on the certificate and on the key bag,
                    // which pairs the certificate with its key inside the container.
                    pfxFile.AddCertificate(new BO.X509Certificate(rawcert), attributes);
                    if (parent != null)
                    {
                        // Adds only the parent's public certificate, so the blob holds the chain
                        // but no parent key.
                        pfxFile.AddCertificate(new BO.X509Certificate(parent.GetRawCertData()));
                    }

                    pfxFile.AddPkcs8ShroudedKeyBag(rsa, attributes);
                    // Loaded as exportable so the caller can export it again as PFX.
                    var cert = new X509Certificate2(pfxFile.GetBytes(), certificatePassword, X509KeyStorageFlags.Exportable);

                    log.InfoFormat("X509CertificateGenerator: Certificate generated sucesfully for {0}. Thumbprint: '{1}', S.N.: '{2}'", subjectName, cert.Thumbprint, cert.SerialNumber, cert);
                    return cert;
                }
                catch (Exception exc)
                {
                    log.Error("X509CertificateGenerator: Error occured during certificate generation", exc);

                    throw;
                }
            }

            /// <summary>
            /// Takes the 16 bytes of a new GUID, overwrites the last byte with the marker, and
            /// clears the top bit of the first byte, so the serial reads as a positive big-endian
            /// number.
            /// </summary>
            private static byte[] GenerateSerialNumber(byte lastByteValue)
            {
                byte[] guidBytes = Guid.NewGuid().ToByteArray();
                //we need to make sure that array has set at least last byte
                guidBytes[guidBytes.Length - 1] = lastByteValue;
                // Example: a first byte of 0xC3 becomes 0x43.
                if ((guidBytes[0] & 0x80) == 0x80)
                {
                    //so that it is always positive number
                    guidBytes[0] -= 0x80;
                }
                return guidBytes;
            }

            /// <summary>
            /// Builds a single PKCS#9 local key id attribute, keyed by its OID, with one fixed
            /// 4-byte value.
            /// </summary>
            private static Hashtable GetAttributes()
            {
                var array = new ArrayList();
                array.Add(new byte[] { 0x1, 0x0, 0x0, 0x0 });

                return new Hashtable(1)
                {
                    { "1.2.840.113549.1.9.21", array }
                };
            }

            /// <summary>
            /// A null subject falls back to the machine name, e.g. "host" with isCA true becomes
            /// "CN=host CA, O=&lt;organisation&gt;".
            /// </summary>
            public static string FormatSubjectName(string subjectName, bool isCA)
            {
                if (subjectName == null)
                {
                    subjectName = Environment.MachineName;
                }

                return string.Format("CN={1}{2}, O={0}", certificateOrganisation, subjectName, isCA ? " CA" : string.Empty);
            }
        }
    
        /// <summary>
        /// CSLA command: DataPortal.Execute runs DataPortal_Execute wherever the portal is
        /// configured and returns the executed command, whose certificate field carries the result.
        /// </summary>
        [Serializable]
        private sealed class GetOrCreateMasterCertificateRemoteCommand : SecuredCommandBase<GetOrCreateMasterCertificateRemoteCommand>
        {
            private bool overwritePrevious;
            private UnattendedCertificate certificate;

            private GetOrCreateMasterCertificateRemoteCommand(bool overwritePrevious)
            {
                this.overwritePrevious = overwritePrevious;
            }

            public static UnattendedCertificate GetOrCreateMasterCertificateRemote(bool overwritePrevious)
            {
                var command = DataPortal.Execute(new GetOrCreateMasterCertificateRemoteCommand(overwritePrevious));
                return command.certificate;
            }

            protected override void DataPortal_Execute()
            {
                try
                {
                    log.Debug("Executing GetOrCreateMasterCertificateRemote command.");

                    this.certificate = UnattendedCertificateManager.GetOrCreateMasterCertificate(overwritePrevious: overwritePrevious);

                    // Replaces the PFX bytes with the certificate's raw DER data, so the returned
                    // object has no private key. The change is not saved back to storage.
                    certificate.CertificateBytes = new X509Certificate2(this.certificate.CertificateBytes).GetRawCertData();          
                }
                catch (Exception exc)
                {
                    log.Error("Exception occured during execution of GetOrCreateMasterCertificateRemote.", exc);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern as the master command but for the install certificate.
        /// </summary>
        [Serializable]
        private sealed class GetOrCreateInstallCertificateRemoteCommand : SecuredCommandBase<GetOrCreateInstallCertificateRemoteCommand>
        {
            private bool overwritePrevious;
            private UnattendedCertificate certificate;

            private GetOrCreateInstallCertificateRemoteCommand(bool overwritePrevious)
            {
                this.overwritePrevious = overwritePrevious;
            }

            public static UnattendedCertificate GetOrCreateInstallCertificateRemote(bool overwritePrevious)
            {
                var command = DataPortal.Execute(new GetOrCreateInstallCertificateRemoteCommand(overwritePrevious));
                return command.certificate;
            }

            protected override void DataPortal_Execute()
            {
                try
                {
                    log.Debug("Executing GetOrCreateInstallCertificateRemote command.");

                    this.certificate = UnattendedCertificateManager.GetOrCreateInstallCertificate(overwritePrevious: overwritePrevious);

                    // As with the master command, only the public certificate bytes leave this
                    // method and nothing is saved.
                    certificate.CertificateBytes = new X509Certificate2(this.certificate.CertificateBytes).GetRawCertData();
                }
                catch (Exception exc)
                {
                    log.Error("Exception occured during execution of GetOrCreateInstallCertificateRemote.", exc);
                    throw;
                }
            }
        }
    }
}
