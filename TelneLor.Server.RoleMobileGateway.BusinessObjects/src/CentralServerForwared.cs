/*
 * Points the mobile gateway's CSLA data portal and current user either at a central server role on
 * the same machine or at a remote central server over HTTPS. When the local role is enabled, the
 * constructor puts an internal identity into the local context and returns. Otherwise it reads the
 * host and port settings and, under a static lock, swaps the data portal proxy, URL and
 * certificate callback. It then fetches a gateway identity with the current server certificate,
 * checks that the versions match and sets the user. Static fields count the active remote
 * forwarders and keep the settings from before the first one. Dispose lowers the count, restores
 * those settings at zero and restores the user.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel;
using Csla;
using Csla.Security;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using License = TelneLor.Server.RoleCentralServer.BusinessObjects.License;
using Role = TelneLor.Server.RoleCentralServer.BusinessObjects.Role;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
    public class CentralServerForwared : IDisposable
    {
        private static readonly ISWLogger log = new SWLogger();
        /// <summary>
        /// Guards remoteCount and the saved settings, and serialises the whole remote setup,
        /// including the identity fetch.
        /// </summary>
        private static object syncLock = new object();
        /// <summary>
        /// Number of remote forwarders that have incremented and not yet been disposed. With two
        /// forwarders, the first saves the settings (count 1) and the second makes it 2. Disposing
        /// the first leaves 1 and restores nothing; disposing the second reaches 0 and restores.
        /// </summary>
        private static int remoteCount;
        /// <summary>
        /// Written only when remoteCount goes from 0 to 1.
        /// </summary>
        private static string originalDataPortalProxy;
        private static string originalDataPortalUrlString;
        private static RemoteCertificateValidationCallback originalValidationDelegate;

        #region Impersonation variables
        /// <summary>
        /// These four fields are initialised before the constructor body runs, so they hold the
        /// caller's context as it was before any change here. In the remote path the portal
        /// settings are replaced by those saved by the first active forwarder, and Dispose puts
        /// them back once the last active forwarder is disposed.
        /// </summary>
        private IPrincipal currentPrincipal = ApplicationContext.User;
        private string currentDataPortalProxy = ApplicationContext.DataPortalProxy;
        private string currentDataPortalUrlString = ApplicationContext.DataPortalUrlString;
        private RemoteCertificateValidationCallback currentValidationDelegate = ServicePointManager.ServerCertificateValidationCallback;
        #endregion

        /// <summary>
        /// Makes Dispose run its work at most once.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// True only after this instance has incremented remoteCount, so Dispose decrements at most
        /// once per instance.
        /// </summary>
        private bool counted;

        [Serializable]
        public class VersionNotSupportedException : Exception
        {
            public VersionNotSupportedException(string message)
                : base(message) { }
        }

        [Serializable]
        public class CentralizedNotConfiguredException : Exception
        {
            public CentralizedNotConfiguredException() { }
        }

        [Serializable]
        public class CentralizedDownException : Exception
        {
            public CentralizedDownException() { }
        }

        public CentralServerForwared()
        {
            log.Info("Central Server Forwared called.");

            // Local path: remoteCount is not touched. Dispose still restores the user, removes the
            // CslaIdentity entry and, at count 0, writes back the portal values captured in the
            // field initialisers.
            if (RoleCentralServer.BusinessObjects.Role.GetRole().Enabled)
            {
                log.Info("Central Server running on the same machine, impersonating...");
                // License exceptions thrown while building this identity leave the constructor
                // directly, because this is outside the try block.
                var internalIdentity = new MobileGatewayInternalIdentity();
                ApplicationContext.LocalContext["CslaIdentity"] = new ServerIdentity(internalIdentity);
                log.Info("Central Server running on the same machine, impersonated.");
                return;
            }

            var serverHostSetting = Setting.GetSetting(CommonConstants.MobileGateway_CentralServerHost);
            var serverPortSetting = Setting.GetSetting(CommonConstants.MobileGateway_CentralServerPort);
            var serverHost = serverHostSetting.Value;
            var serverPort = serverPortSetting.Value;

            // Checked before any shared state is changed.
            if (String.IsNullOrEmpty(serverHost) || String.IsNullOrEmpty(serverPort))
            {
                throw new CentralizedNotConfiguredException();
            }

            Uri uri;
            var uriString = string.Format(@"https://{0}:{1}/{2}", serverHost, serverPort, CommonConstants.CSLAEndPointPath);
            if (!Uri.TryCreate(uriString, UriKind.Absolute, out uri))
            {
                throw new CentralizedNotConfiguredException();
            }

            try
            {
                lock (syncLock)
                {
                    // Only the first active forwarder captures the process-wide values; later ones
                    // reuse them.
                    if (remoteCount == 0)
                    {
                        originalDataPortalProxy = ApplicationContext.DataPortalProxy;
                        originalDataPortalUrlString = ApplicationContext.DataPortalUrlString;
                        originalValidationDelegate = ServicePointManager.ServerCertificateValidationCallback;
                    }
                    remoteCount++;
                    counted = true;
                    // Overwrites the values from the field initialisers, so whichever forwarder
                    // disposes last restores the settings from before the first forwarder, not
                    // ones another forwarder has already changed.
                    currentDataPortalProxy = originalDataPortalProxy;
                    currentDataPortalUrlString = originalDataPortalUrlString;
                    currentValidationDelegate = originalValidationDelegate;

                    // The proxy is given as an assembly-qualified type name string.
                    ApplicationContext.DataPortalProxy = "TelneLor.Server.BusinessObjects.SecuredWcfPortalClient, TelneLor.Server.BusinessObjects";
                    ApplicationContext.DataPortalUrlString = uriString;

                    log.InfoFormat("Central Server runnin on different machine '{0}', impersonating...", ApplicationContext.DataPortalUrlString);

                    var currentCert = CertificateValidation.CurrentServerCertificate;
                    // A missing certificate is caught below as "not configured", after Dispose has
                    // undone the count.
                    if (currentCert == null)
                    {
                        throw new CentralizedNotConfiguredException();
                    }


                    // Replaces the process-wide callback. sslPolicyErrors is ignored, and the
                    // decision rests on VerifyServerCertificate with the chain.
                    ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => CertificateValidation.VerifyServerCertificate(chain);
                    // The certificate is the fetch criteria. The call runs while the lock is held,
                    // so other forwarders wait for it.
                    var identity = DataPortal.Fetch<MobileGatewayIdentity>(currentCert);

                    if (identity.ResultCode != AuthenticationResultCode.AccessGranted)
                    {
                        throw new CentralizedNotConfiguredException();
                    }

                    var gatewayVersion = Assembly.GetExecutingAssembly().GetName().Version;
                    if (identity.HostVersion != gatewayVersion)
                    {
                        throw new VersionNotSupportedException(string.Format(
                                        "The Mobile Gateway version ({0}) does not match the Central Server version ({1})",
                                        gatewayVersion, identity.HostVersion));
                    }

                    // Set only after every check has passed.
                    ApplicationContext.User = new ServerPrincipal(new ServerIdentity(identity));

                    log.Info("Central Server runnin on different machine, impersonated.");
                }
            }
            catch (EndpointNotFoundException ex)
            {
                // An unreachable endpoint is reported as CentralizedDownException after the
                // changes above are undone.
                log.Error("EndpointNotFoundException occured during Mobile gateway authentication.", ex);

                Dispose(true);
                throw new CentralizedDownException();
            }
            catch (VersionNotSupportedException ex)
            {
                log.Error("VersionNotSupportedException occured during Mobile gateway authentication.", ex);

                Dispose(true);
                throw;
            }
            catch (CentralizedNotConfiguredException)
            {
                log.Warn("CentralizedNotConfiguredException occured during Mobile gateway authentication.");

                Dispose(true);
                throw;
            }
            catch (System.ServiceModel.Security.SecurityNegotiationException)
            {
                // TLS negotiation failures are reported to callers as "not configured".
                log.Warn("SecurityNegotiationException occured during Mobile gateway authentication. Problem with server's certificate");

                Dispose(true);
                throw new CentralizedNotConfiguredException();
            }
            catch (Exception ex)
            {
                log.Warn("Exception occured during Mobile gateway authentication.", ex);

                Dispose(true);
                // License exceptions may arrive wrapped in other exceptions; the innermost one is
                // rethrown so callers see the license type.
                if (ex.GetBaseException() is LicenseNotFoundException)
                    throw ex.GetBaseException();
                if (ex.GetBaseException() is UsersCountExceededLicenseException)
                    throw ex.GetBaseException();
                throw new CentralizedNotConfiguredException();
            }
        }

        /// <summary>
        /// Built directly in the gateway process, with no data portal call, for use when the
        /// central server role runs locally.
        /// </summary>
        [AuthenticationSecurity]
        private class MobileGatewayInternalIdentity : IdentityBase
        {
            private static readonly ISWLogger log = new SWLogger();
            internal MobileGatewayInternalIdentity()
            {
                var license = RoleCentralServer.BusinessObjects.License.GetLicense();
                 
                // Stops construction when the license is missing or the user count is exceeded;
                // the caller's constructor lets these propagate.
                if (license.LicenseStatusDRS == LicenseStatus.LicenseNotFound)
                    throw new LicenseNotFoundException();
                if (license.LicenseStatusDRS == LicenseStatus.UsersCountExceeded)
                    throw new UsersCountExceededLicenseException();

                // Reports the gateway's own assembly version as the host version, so local and
                // gateway versions always agree.
                LoadProperty(ResultCodeProp, AuthenticationResultCode.AccessGranted);
                LoadProperty(HostVersionProp, Assembly.GetExecutingAssembly().GetName().Version);
                IsAdministrator = true;
                LoginName = "NotForwarded_InternalMobileGatewayIdentity";
            }

            protected override void DataPortal_Fetch(UsernameCriteria criteria)
            {
            }

            protected override void DataPortal_Fetch(string certificateThumbprint)
            {
                // This identity comes only from direct construction, so fetching it by certificate
                // is refused.
                throw new NotSupportedException();
            }
        }

        ~CentralServerForwared()
        {
            // Passes false so the finalizer changes no shared settings and takes no lock.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Undoes the constructor's changes when called with disposing true, including from the
        /// constructor's own catch blocks.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    lock (syncLock)
                    {
                        if (counted)
                        {
                            counted = false;
                            remoteCount--;
                        }
                        // Also reached by local-path instances: with no remote forwarder active,
                        // they write back the values captured at their own construction.
                        if (remoteCount == 0)
                        {
                            ServicePointManager.ServerCertificateValidationCallback = currentValidationDelegate;
                            ApplicationContext.DataPortalProxy = currentDataPortalProxy;
                            ApplicationContext.DataPortalUrlString = currentDataPortalUrlString;
                        }
                        // Runs on every disposing call, whichever path the constructor took,
                        // clearing both the user and the local impersonation entry.
                        ApplicationContext.User = currentPrincipal;
                        ApplicationContext.LocalContext.Remove("CslaIdentity");
                    }
                }
                disposed = true;
            }
        }
    }
}
