using System;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common.RoleConfiguration;

namespace TelneLor.Server.Common.Services
{
    /// <summary>
    /// Provides support for exposing operations for service calls. This class must be inherited.
    /// </summary>
    /// <typeparam name="TFaultExceptionDetail">Type of detail information is used wrapping exceptions by FaultException&lt;TFaultExceptionDetail&gt;</typeparam>
    public abstract class PairingServiceBase<TFaultExceptionDetail> : ServiceBase<TFaultExceptionDetail>
    {
        /// <summary>
        /// Initializes a new instance of the PairingServiceBase&lt;TFaultExceptionDetail&gt; using logger.
        /// </summary>
        /// <param name="logger"></param>
        public PairingServiceBase(ISWLogger logger, ISettingsCache settingsCache)
            : base(logger)
        {
            if (settingsCache == null) throw new ArgumentNullException("settingsCache");
            SettingsCache = settingsCache;
        }

        protected ISettingsCache SettingsCache { get; private set; }

        /// <summary>
        /// Never read; the certificate always comes from CertificateValidation.
        /// </summary>
        private X509Certificate2 _currentServercertificate;

        protected X509Certificate2 CurrentServerCertificate
        {
            get { return CertificateValidation.CurrentServerCertificate;} 
        }

        protected Version CurrentComponentVersion
        {
            get
            {
                // The version of the assembly holding this class, not of the derived service's
                // assembly.
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                return version;
            }
        }

        protected virtual string ComputeCertificatePassword(X509Certificate2 certificate)
        {
            return CertificateValidation.ComputeCertificatePassword(certificate);
        }

        /// <summary>
        /// Checks connection to central server with password. OTI Proxy should call pairing methods.
        /// </summary>
        /// <param name="pairingPassword"></param>
        /// <returns></returns>
        public bool CheckConnectionWithPassword(string pairingPassword)
        {
            return IsPairingPasswordValid(pairingPassword);
        }

        /// <summary>
        /// Checks connection to central server.
        /// </summary>
        /// <returns></returns>
        public bool CheckConnectivity()
        {
            return true;
        }

        /// <summary>
        /// Checks current <paramref name="pairingPassword"/> against the certificate that is hosted by central server.
        /// </summary>
        /// <param name="pairingPassword"></param>
        /// <returns>True if password is valid. Otherwise False.</returns>
        protected bool IsPairingPasswordValid(string pairingPassword)
        {
            string certificatePassword = ComputeCertificatePassword(CurrentServerCertificate);
            // A null pairingPassword matches only if the computed password is also null; letter
            // case is ignored.
            bool result = string.Equals(pairingPassword, certificatePassword, StringComparison.InvariantCultureIgnoreCase);
            return result;
        }

        /// <summary>
        /// True only when this server has the OTI role and a client certificate thumbprint is
        /// stored; GetSetting returning null would throw here.
        /// </summary>
        protected bool IsPairedOtiProxyRunningOnThisMachine()
        {
            var clientThumbprint = SettingsCache.GetSetting(CommonConstants.General_ClientCertThumbprint);
            var result = RoleConfigurationReader.ServerInOtiRole && !string.IsNullOrEmpty(clientThumbprint.Value);
            return result;
        }

        /// <summary>
        /// Same rule for the gateway role, keyed on the stored central server thumbprint.
        /// </summary>
        protected bool IsPairedMobileGatewayRunningOnThisMachine()
        {
            var clientThumbprint = SettingsCache.GetSetting(CommonConstants.MobileGateway_CentralServerCertThumbprint);
            var result = RoleConfigurationReader.ServerInGatewayRole && !string.IsNullOrEmpty(clientThumbprint.Value);
            return result;
        }

        /// <summary>
        /// Checks current component version against the version of central server.
        /// </summary>
        /// <param name="componentVersion"></param>
        /// <returns>True if versions are the same. Otherwise False.</returns>
        protected bool IsComponentVersionValid(Version componentVersion)
        {
            var current = Assembly.GetExecutingAssembly().GetName().Version;
            var result = current.Equals(componentVersion);
            return result;
        }
    }
}
