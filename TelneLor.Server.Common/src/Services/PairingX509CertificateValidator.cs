/*
 * Validates a client certificate for pairing by checking its validity period against the local
 * clock and comparing its thumbprint with the one stored under the client thumbprint setting. The
 * settings cache is held in a static field that SetUp must fill before any instance reads
 * ExpectedPairingCertThumbprint, and every instance shares it. Any failed check throws
 * SecurityTokenValidationException with the subject, thumbprint and offending value in the
 * message.
 */
using System;
using System.Data.SqlClient;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.Services
{
    public class PairingX509CertificateValidator
    {
        private static readonly ISWLogger _logger = new SWLogger();

        private static ISettingsCache _settingCache;        

        /// <summary>
        /// Replaces the cache for all instances, so every later check on any instance reads from
        /// the new cache.
        /// </summary>
        public static void SetUp(ISettingsCache settingsCache)
        {
            _settingCache = settingsCache;
        }

        public void CheckCertificateValidity(X509Certificate2 clientCertificate)
        {
            if (clientCertificate == null) throw new ArgumentNullException("clientCertificate");

            _logger.DebugFormat("Validating certificate: {0}", clientCertificate);

            // Read once up front, so the value shown in the error message is the same one used in
            // the comparison below.
            string expectedThumbprint = ExpectedPairingCertThumbprint;

            // Get certificate thumbprint
            string clientThumbprint = clientCertificate.Thumbprint;

            // Check on expiration date
            DateTime now = DateTime.Now;
            if (now < clientCertificate.NotBefore)
            {
                string message = string.Format("Certificate '{0}' with thumbprint '{1}' is not yet valid (NotBefore={2})",
                    clientCertificate.Subject, clientCertificate.Thumbprint, clientCertificate.NotBefore);
                throw new SecurityTokenValidationException(message);
            }

            if (now > clientCertificate.NotAfter)
            {
                string message = string.Format("Certificate '{0}' with thumbprint '{1}' is expired (NotAfter={2})",
                    clientCertificate.Subject, clientCertificate.Thumbprint, clientCertificate.NotAfter);
                throw new SecurityTokenValidationException(message);
            }
            // Compare with set thumbprint
            if (string.IsNullOrEmpty(expectedThumbprint) || !(string.Equals(expectedThumbprint, clientThumbprint, StringComparison.InvariantCultureIgnoreCase)))
            {
                // Reached when the stored thumbprint is null or empty, which rejects every
                // certificate, or when it differs from the client's thumbprint ignoring case; for
                // example, stored ab12 matches client AB12.
                string message = string.Format("Wrong certificate '{0}' thumbprint '{1}' (ExpectedThumbprint={2})",
                    clientCertificate.Subject, clientCertificate.Thumbprint, expectedThumbprint);
                throw new SecurityTokenValidationException(message);
            }

            _logger.Debug("Certificate is valid");
        }

        public string ExpectedPairingCertThumbprint
        {
            get
            {
                // Returns an empty string when the cache has no entry for the setting, which
                // CheckCertificateValidity treats as a failure; a null Value on an existing entry
                // passes through as null.
                var setting = _settingCache.GetSetting(CommonConstants.General_ClientCertThumbprint);
                string expectedThumbprint = (string.Empty);
                if (setting != null)
                {
                    expectedThumbprint = setting.Value;
                }
                return expectedThumbprint;
            }
        }
    }
}
