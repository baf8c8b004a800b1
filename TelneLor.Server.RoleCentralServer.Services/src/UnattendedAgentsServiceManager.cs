/*
 * Hosts UnattendedAgentsService at the given URIs through ServiceHostManagerBase, with
 * AuthenticationError as its second type argument. Configuration adds a generic error-handling
 * behavior and installs an instance factory. The factory passes this manager's logger, settings
 * cache and central service manager to every per-call service instance.
 */
using System;
using System.ServiceModel;

using TelneLor.Server.Common.Services;
using TelneLor.Server.Common.WcfServiceHelpers;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation
{
    public class UnattendedAgentsServiceManager : ServiceHostManagerBase<UnattendedAgentsService, AuthenticationError>
    {
        private readonly ISettingsCache settingsCache;
        private readonly CentralServiceManager centralServiceManager;

        public UnattendedAgentsServiceManager(ISWLogger logger, Uri[] hostUri, ISettingsCache settingCache, CentralServiceManager centralServiceManager)
            : base(logger, hostUri)
        {
            this.settingsCache = settingCache;
            this.centralServiceManager = centralServiceManager;
        }

        protected override void ConfigureServiceHost(ServiceHost serviceHost)
        {
            serviceHost.Description.Behaviors.Add(new TelneLor.Server.Common.GenericErrorHandlingBehaviour(Logger));

            // A factory is needed because the service has no parameterless constructor for WCF to
            // call.
            serviceHost.ConfigureInstanceFactory(() => new UnattendedAgentsService(Logger, settingsCache, centralServiceManager));
        }
    }
}
