/*
 * Hosts the pairing service. The manager adds shared error handling to the host and gives each
 * service instance its logger and the settings cache it was constructed with.
 */
namespace TelneLor.Server.RoleOTIProxy.Services.Implementation
{
    using System;
    using System.ServiceModel;
    using TelneLor.Server.Common;
    using TelneLor.Server.Common.Services;
    using TelneLor.Server.Common.WcfServiceHelpers;
    using TelneLor.Server.Interfaces;
    using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;

    public class PairingServiceManager : ServiceHostManagerBase<PairingService.PairingService, PairingValidationError>
    {
        private readonly ISettingsCache _settingsCache;

        public PairingServiceManager(ISWLogger logger, Uri[] hostUri, ISettingsCache settingsCache) : base(logger, hostUri)
        {
            // This is checked here because every service instance built later receives this cache.
            if (settingsCache == null)
            {
                throw new ArgumentNullException("settingsCache", "Parameter cannot be null.");
            }
            
            _settingsCache = settingsCache;
        }

        protected override void ConfigureServiceHost(ServiceHost serviceHost)
        {
            GenericErrorHandlingBehaviour errorHandlingBehaviour = new GenericErrorHandlingBehaviour(this.Logger);
            serviceHost.Description.Behaviors.Add(errorHandlingBehaviour);

            // Every instance the factory builds shares this one cache object, so a setting saved
            // during one call is read through the same cache by the next.
            serviceHost.ConfigureInstanceFactory(() => new PairingService.PairingService(this.Logger, _settingsCache));
        }
    }
}
