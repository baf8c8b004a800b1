/*
 * Handles pairing requests for the proxy role. PairServer runs a fixed series of checks and, once
 * all of them pass, trusts the client certificate and records its thumbprint in the shared
 * settings cache. UnpairServer undoes that. Every rejection goes out through
 * ThrowPairingValidationError as a typed fault with an error code. Each call is served by a new
 * instance, so the stored client thumbprint setting is the only state shared across calls.
 */
namespace TelneLor.Server.RoleOTIProxy.Services.Implementation.PairingService
{
    using System;
    using System.Globalization;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using TelneLor.Server.Common;
    using TelneLor.Server.Common.RoleConfiguration;
    using TelneLor.Server.Common.Services;
    using TelneLor.Server.Interfaces;
    using TelneLor.Server.ServiceContracts.RoleOTIProxy.PairingService;
    using TelneLor.Server.ServiceContracts.Shared;
    using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple, Namespace = "http://www.valtemex.com/telnelor/oti/centralserver")]
    public class PairingService : PairingServiceBase<PairingValidationError>, IPairingService, IPairingServiceBase
    {
        public PairingService(ISWLogger logger, ISettingsCache settingsCache)
            : base(logger, settingsCache)
        {
        }

        protected override string ServerRoleName
        {
            get { return "OTIProxy"; }
        }

        private int GetOtiTcpServerPort()
        {
            int port = base.SettingsCache.GetSetting(CommonConstants.OTIProxy_TcpServerPort).GetInt32Value();
            
            return port;
        }

        /// <summary>
        /// Checks run in a fixed order and each failed one throws, so the first failing rule
        /// decides the fault code. For example, a null certificate with an empty password reports
        /// MissingClientCertificate, not PairingPasswordNotSpecified. Nothing is changed until
        /// every check has passed.
        /// </summary>
        public X509Certificate2 PairServer(string pairingPassword, X509Certificate2 clientCertificate, Version componentVersion)
        {
            if (!base.IsComponentVersionValid(componentVersion))
            {
                ThrowPairingValidationError(String.Format("Invalid component version (expected '{0}' but was '{1}')", this.CurrentComponentVersion, componentVersion),
                    PairingValidationErrorCode.InvalidComponentVersion,
                    componentVersion,
                    this.CurrentComponentVersion);
            }

            if (RoleConfigurationReader.ServerInCentralRole)
            {
                ThrowPairingValidationError(
                    "Central Server is running on target machine", PairingValidationErrorCode.CentralServerIsRunningOnTargetMachine);
            }
            
            // This must come before the thumbprint comparisons below, which dereference the
            // certificate.
            if (clientCertificate == null)
            {
                ThrowPairingValidationError("Client certificate is not specified",
                    PairingValidationErrorCode.MissingClientCertificate);
            }

            if (String.IsNullOrEmpty(pairingPassword))
            {
                ThrowPairingValidationError("Pairing password was not specified",
                    PairingValidationErrorCode.PairingPasswordNotSpecified);
            }
           
            ISetting clientCertificateThumbprintSetting = base.SettingsCache.GetSetting(CommonConstants.General_ClientCertThumbprint);
            // Ordinal string equality with the stored thumbprint means this same client is already
            // paired, and that is reported instead of importing again.
            if (clientCertificate.Thumbprint.Equals(clientCertificateThumbprintSetting.Value))
            {
                ThrowPairingValidationError("Pairing already established",
                    PairingValidationErrorCode.PairingAlreadyEstablished);
            }

            // A non-empty stored thumbprint that differs from the caller's means another client
            // holds the pairing, so it must be unpaired first. An empty stored value lets pairing
            // go on.
            if (!String.IsNullOrEmpty(clientCertificateThumbprintSetting.Value) && !clientCertificate.Thumbprint.Equals(clientCertificateThumbprintSetting.Value))
            {
                ThrowPairingValidationError("Pairing with other subject already established",
                    PairingValidationErrorCode.PairingWithOtherSubjectAlreadyEstablished);
            }
            
            if (!base.IsPairingPasswordValid(pairingPassword))
            {
                ThrowPairingValidationError("Pairing password is invalid.",
                    PairingValidationErrorCode.WrongPairingPassword);
            }

            // The certificate goes into the machine's trusted root store before the thumbprint is
            // saved. If the import throws, the setting is left unchanged and a retry is not
            // rejected as already paired.
            CertificateValidation.ImportCertificate(clientCertificate, StoreName.Root, StoreLocation.LocalMachine);
            clientCertificateThumbprintSetting.Value = clientCertificate.Thumbprint;
            clientCertificateThumbprintSetting.Save();
            
            return base.CurrentServerCertificate;
        }

        /// <summary>
        /// Returns the server certificate thumbprint only when a pairing existed and its client
        /// certificate was removed. It returns null when nothing was paired or when removal was
        /// skipped, though in both paired cases the stored thumbprint is still cleared.
        /// </summary>
        public string UnpairServer(string unpairingPassword)
        {
            string serverThumbprint = null;

            if (String.IsNullOrEmpty(unpairingPassword))
            {
                ThrowPairingValidationError("Unpairing password was not specified", PairingValidationErrorCode.PairingPasswordNotSpecified);
            }

            ISetting clientCertificateThumbprintSetting = base.SettingsCache.GetSetting(CommonConstants.General_ClientCertThumbprint);
            if (!String.IsNullOrEmpty(clientCertificateThumbprintSetting.Value))
            {
                // The expected unpairing password is derived from the stored client thumbprint and
                // compared ignoring case, so either letter case is accepted.
                string certPassword = CertificateValidation.ComputeCertificatePassword(clientCertificateThumbprintSetting.Value);

                if (!String.Equals(unpairingPassword, certPassword, StringComparison.InvariantCultureIgnoreCase))
                {
                    ThrowPairingValidationError("Unpairing password is invalid.", PairingValidationErrorCode.WrongPairingPassword, null, null);
                }

                // If the paired component runs on this same machine, the certificate stays in the
                // root store and serverThumbprint stays null.
                if (!base.IsPairedOtiProxyRunningOnThisMachine())
                {
                    CertificateValidation.DeleteCertificateByThumbprint(clientCertificateThumbprintSetting.Value, StoreName.Root, StoreLocation.LocalMachine);
                    serverThumbprint = base.CurrentServerCertificate.Thumbprint;
                }
                else
                {
                    this.Logger.DebugFormat("PairingService - Paired MobileGateway component is running on this machine - skipping certificate [thumbprint={0}] removal", clientCertificateThumbprintSetting.Value);
                }

                // The setting is cleared on both branches, which lets PairServer accept a new
                // client afterwards.
                clientCertificateThumbprintSetting.Value = String.Empty;
                clientCertificateThumbprintSetting.Save();
            }
            return serverThumbprint ;
        }

        public int GetTcpServerPortNumber()
        {
            return GetOtiTcpServerPort();
        }

        /// <summary>
        /// Always throws. The fault detail carries the code, the message, the optional versions and
        /// the proxy type name, the reason text uses invariant culture, and the fault code is the
        /// enum member's name.
        /// </summary>
        private void ThrowPairingValidationError(string message, PairingValidationErrorCode code = PairingValidationErrorCode.General, Version clientVersion = null, Version serviceVersion = null)
        {
            throw new FaultException<PairingValidationError>(new PairingValidationError(code, message, clientVersion, serviceVersion, CommonConstants.OtiProxyTypeName),
                new FaultReason(new FaultReasonText(message, CultureInfo.InvariantCulture)), new FaultCode(code.ToString()));
        }

        /// <summary>
        /// Failures raised by the base class go out through the same typed fault with the General
        /// code.
        /// </summary>
        protected override void ThrowGeneralFaultException(string message)
        {
            ThrowPairingValidationError(message);
        }

        /// <summary>
        /// These explicit implementations forward to the base class, so calls made through
        /// IPairingServiceBase reach its shared logic.
        /// </summary>
        bool IPairingServiceBase.CheckConnectionWithPassword(string pairingRequestPassword)
        {
            return base.CheckConnectionWithPassword(pairingRequestPassword);
        }

        bool IPairingServiceBase.CheckConnectivity()
        {
            return base.CheckConnectivity();
        }
    }
}
