/*
 * Hosts the pairing service: the host gets a logging error-handling behaviour, and each call is
 * served by a new PairingService built from the manager's logger and settings cache.
 */
using System;
using System.ServiceModel;

using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Services;
using TelneLor.Server.Common.WcfServiceHelpers;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;

namespace TelneLor.Server.RoleMobileGateway.Services.Implementation
{
    public class PairingServiceManager : ServiceHostManagerBase<PairingService.PairingService, PairingValidationError>
    {
        private readonly ISettingsCache _settingsCache;

        public PairingServiceManager(ISWLogger logger, Uri[] hostUri, ISettingsCache settingsCache)
            : base(logger, hostUri)
        {
            // Rejecting a null cache here keeps it from reaching the instance factory, which uses
            // it only once calls arrive.
            if (settingsCache == null)
            {
                throw new ArgumentNullException("settingsCache", "Parameter cannot be null.");
            }

            _settingsCache = settingsCache;
        }

        protected override void ConfigureServiceHost(ServiceHost serviceHost)
        {
            serviceHost.Description.Behaviors.Add(new GenericErrorHandlingBehaviour(Logger));
            serviceHost.ConfigureInstanceFactory(() => new PairingService.PairingService(Logger, _settingsCache));
        }
    }
}
