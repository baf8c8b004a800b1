/*
 * Authenticates to a remote host with a certificate thumbprint while temporarily swapping the
 * process-wide server certificate validation callback. The callback in place when the object is
 * built is saved, and Authenticate installs one that defers to VerifyServerCertificate.
 * Dispose(true), called directly or from Authenticate's exception handlers, puts the saved
 * callback back once. After that, the disposed flag makes further disposal do nothing.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Interfaces;
using System.Net;
using System.Net.Security;

namespace TelneLor.Server.Configuration.Tools
{
    public class CslaHelper : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds whatever callback was
        /// installed when the object was created.
        /// </summary>
        private readonly RemoteCertificateValidationCallback currentValidationDelegate = ServicePointManager.ServerCertificateValidationCallback;
        private ISWLogger _logger;

        public CslaHelper(ISWLogger logger)
        {
            // This is a process-wide setting that affects every later connection in the process,
            // and disposal does not undo it.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            _logger = logger;
        }

        public bool Authenticate(string certificateThumbprint, string host, int port)
        {
            _logger.InfoFormat("Trying to authenticate to host: {0}, port: {1}.", host, port);
            try
            {
                if (string.IsNullOrEmpty(certificateThumbprint))
                {
                    _logger.Warn("Certificate thumbprint is null or empty.");
                    return false;
                }
                // Only a non-null certificate that VerifyServerCertificate accepts is trusted;
                // sslPolicyErrors is not consulted.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => certificate != null && TelneLor.Server.Common.CertificateValidation.VerifyServerCertificate(new X509Certificate2(certificate));

                var result = ServerPrincipal.Authenticate<CertificateIdentity>(certificateThumbprint, host, port);
                _logger.InfoFormat("Authentication result: {0}.", result);

                // Any result code other than AccessGranted yields false.
                return result == AuthenticationResultCode.AccessGranted;
            }
            catch (EndpointNotFoundException enfEx)
            {
                _logger.Info("Authentication failed due to the EndpointNotFoundException - Service on target endpoint is probably turned off.");
                _logger.Debug("Authentication failed.", enfEx);
                // Restores the saved callback before falling through to return false.
                Dispose(true);
            }
            catch (Exception ex)
            {
                _logger.Error("Authentication failed.", ex);
                Dispose(true);
            }
            return false;
        }

        ~CslaHelper()
        {
            // Passes false so the garbage collector's thread never touches ServicePointManager.
            Dispose(false);
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">If true, this method is being called from dispose method. If false, it is being called by the garbage collector.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    ServicePointManager.ServerCertificateValidationCallback = currentValidationDelegate;
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Ensures the saved callback is restored at most once.
        /// </summary>
        private bool disposed;
        #endregion
    }
}
