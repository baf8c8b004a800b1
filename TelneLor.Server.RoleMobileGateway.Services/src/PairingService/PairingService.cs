/*
 * Runs the WCF pairing endpoint of a mobile gateway, which binds the gateway to one central
 * server's certificate and later releases it. PairServer runs a fixed chain of checks (component
 * version, central role on this machine, missing certificate or password, existing pairing,
 * password validity), and any failing check aborts with a typed fault. Only when every check
 * passes does it trust the certificate in the machine Root store and save its thumbprint.
 * UnpairServer reverses that state when the password matches one derived from the stored
 * thumbprint, then resets the host and port settings. The stored thumbprint setting is the pairing
 * flag both methods read and write.
 */
using System;
using System.ServiceModel;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

using TelneLor.Server.Common;
using TelneLor.Server.Common.Services;
using RoleConfiguration = TelneLor.Server.Common.RoleConfiguration;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ServiceContracts.Shared;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using TelneLor.Server.ServiceContracts.RoleMobileGateway.PairingService;

namespace TelneLor.Server.RoleMobileGateway.Services.Implementation.PairingService
{
    /// <summary>
    /// A new instance serves each call, so concurrent calls share no instance of this class;
    /// pairing state persists only through the settings cache.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple, Namespace = "http://vendor.example/remoteadmin/oti/centralserver")]
    public class PairingService : PairingServiceBase<PairingValidationError>, IPairingService, IPairingServiceBase
    {
        /// <summary>
        /// Written back to the central server host and port settings when UnpairServer clears a
        /// pairing.
        /// </summary>
        private const string DefaultCentralServerHost = "localhost";
        private const string DefaultCentralServerPort = "6133";

        public PairingService(ISWLogger logger, ISettingsCache settingsCache)
            : base(logger, settingsCache)
        {
        }

        protected override string ServerRoleName
        {
            get { return "MobileGateway"; }
        }

        #region IPairingService implementation

        /// <summary>
        /// Returns this server's own certificate to the caller. Every failed check throws before
        /// any certificate store or setting is changed.
        /// </summary>
        public X509Certificate2 PairServer(string pairingPassword, X509Certificate2 clientCertificate, Version componentVersion)
        {
            if (!IsComponentVersionValid(componentVersion))
            {
                ThrowPairingValidationError(
                    string.Format("Invalid component version (expected '{0}' but was '{1}')", CurrentComponentVersion, componentVersion),
                    PairingValidationErrorCode.InvalidComponentVersion, componentVersion, CurrentComponentVersion);
            }

            // Check CentralServer configuration flag and role in case if we are running on the same machine
            if (RoleConfiguration.RoleConfigurationReader.ServerInCentralRole)
            {
                ThrowPairingValidationError("Central Server is running on target machine", PairingValidationErrorCode.CentralServerIsRunningOnTargetMachine);
            }

            if (clientCertificate == null)
            {
                ThrowPairingValidationError("Client certificate is not specified", PairingValidationErrorCode.MissingClientCertificate);
            }

            if (string.IsNullOrEmpty(pairingPassword))
            {
                ThrowPairingValidationError("Pairing password was not specified", PairingValidationErrorCode.PairingPasswordNotSpecified);
            }

            // Check current certificate thumbprint 
            var certSetting = SettingsCache.GetSetting(CommonConstants.MobileGateway_CentralServerCertThumbprint);

            // A null or empty stored value never equals a real thumbprint, so a first-time pairing
            // passes both this check and the next.
            if (clientCertificate.Thumbprint.Equals(certSetting.Value))
            {
                // Already paired
                ThrowPairingValidationError("Pairing already established", PairingValidationErrorCode.PairingAlreadyEstablished);
            }

            if (!string.IsNullOrEmpty(certSetting.Value) && !clientCertificate.Thumbprint.Equals(certSetting.Value))
            {
                // Already paired with other one
                ThrowPairingValidationError("Pairing with other subject already established", PairingValidationErrorCode.PairingWithOtherSubjectAlreadyEstablished);
            }

            // Check validity of pairing password
            if (!IsPairingPasswordValid(pairingPassword))
            {
                // The password is checked after the pairing-state checks, so an already paired
                // gateway reports that state even to a caller with a wrong password.
                ThrowPairingValidationError("Pairing password is invalid.", PairingValidationErrorCode.WrongPairingPassword);
            }

            // All checks passed, let's pair...
            // Import CentralServer's certificate to Root certificates store, so that the computer running MobileGateway will trust it consequently.
            CertificateValidation.ImportCertificate(clientCertificate, StoreName.Root, StoreLocation.LocalMachine);

            // Update setting for CentralServer cert.
            certSetting.Value = clientCertificate.Thumbprint;
            // Saving runs after the import, so an import that throws leaves the gateway unpaired.
            certSetting.Save();

            return CurrentServerCertificate;
        }

        /// <summary>
        /// Returns this server's certificate thumbprint when the central server certificate was
        /// removed from the Root store, and null when the gateway was not paired or removal was
        /// skipped. An unpaired gateway accepts any non-empty password and changes nothing.
        /// </summary>
        public string UnpairServer(string unpairingPassword)
        {
            string serverCertThumbprint = null;
            if (string.IsNullOrEmpty(unpairingPassword))
            {
                ThrowPairingValidationError("Unpairing password was not specified", PairingValidationErrorCode.PairingPasswordNotSpecified);
            }

            var certSetting = SettingsCache.GetSetting(CommonConstants.MobileGateway_CentralServerCertThumbprint);

            // Check paired flag (certificate saved in settings)
            if (!string.IsNullOrEmpty(certSetting.Value))
            {
                // Check unpairing password validity
                string certPassword = CertificateValidation.ComputeCertificatePassword(certSetting.Value);
                // The expected password is computed from the stored thumbprint and compared
                // without regard to case, so an upper-case and a lower-case form of the same value
                // both match.
                if (!string.Equals(unpairingPassword, certPassword, StringComparison.InvariantCultureIgnoreCase))
                {
                    ThrowPairingValidationError("Unpairing password is invalid.", PairingValidationErrorCode.WrongPairingPassword);
                }

                // Remove cert from LM store only if OtiProxy is not installed
                if (!IsPairedMobileGatewayRunningOnThisMachine())
                {
                    CertificateValidation.DeleteCertificateByThumbprint(certSetting.Value, StoreName.Root, StoreLocation.LocalMachine);
                    serverCertThumbprint = CurrentServerCertificate.Thumbprint;
                }
                else
                {
                    Logger.DebugFormat("PairingService - Paired Oti Proxy component is running on this machine - skipping certificate [thumbprint={0}] removal", certSetting.Value);
                }

                // Reset certificate thumbprint setting
                certSetting.Value = string.Empty;
                // Settings are reset in both branches, so the gateway counts as unpaired even when
                // the certificate stays in the store.
                certSetting.Save();

                // Reset Central Server settings to default
                var serverHostSetting = SettingsCache.GetSetting(CommonConstants.MobileGateway_CentralServerHost);
                serverHostSetting.Value = DefaultCentralServerHost;
                serverHostSetting.Save();

                var serverPortSetting = SettingsCache.GetSetting(CommonConstants.MobileGateway_CentralServerPort);
                serverPortSetting.Value = DefaultCentralServerPort;
                serverPortSetting.Save();
            }

            return serverCertThumbprint;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Never returns: the enum name becomes the fault code, the message the invariant-culture
        /// reason, and the detail carries the code, versions and gateway type name. Callers rely on
        /// this throw to stop execution, which is why the checks above have no else branches.
        /// </summary>
        private void ThrowPairingValidationError(string message, PairingValidationErrorCode code = PairingValidationErrorCode.General,
                                                Version clientVersion = null, Version serviceVersion = null)
        {
            throw new FaultException<PairingValidationError>(
                                        new PairingValidationError(code, message, clientVersion, serviceVersion, CommonConstants.MobileGateWayTypeName),
                                        new FaultReason(new FaultReasonText(message, CultureInfo.InvariantCulture)),
                                        new FaultCode(code.ToString()));
        }

        #endregion

        /// <summary>
        /// Routes general failures from the base class into the same typed fault with the General
        /// code.
        /// </summary>
        protected override void ThrowGeneralFaultException(string message)
        {
            ThrowPairingValidationError(message);
        }

        #region Interface explicit implementations

        /// <summary>
        /// These explicit members forward to the base class implementations so they are reachable
        /// through IPairingServiceBase.
        /// </summary>
        bool IPairingServiceBase.CheckConnectionWithPassword(string password)
        {
            return base.CheckConnectionWithPassword(password);
        }

        bool IPairingServiceBase.CheckConnectivity()
        {
            return base.CheckConnectivity();
        }

        #endregion
    }
}
