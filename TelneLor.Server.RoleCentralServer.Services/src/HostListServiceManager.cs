/*
 * Hosts HostListService on the given URIs with AuthenticationError faults. It adds a logging
 * error-handling behaviour and an instance factory that builds each HostListService with the
 * manager's logger.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

using TelneLor.Server.Common;
using TelneLor.Server.Common.Services;
using TelneLor.Server.Common.WcfServiceHelpers;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation
{
    public class HostListServiceManager : ServiceHostManagerBase<HostListService, AuthenticationError>
    {
        public HostListServiceManager(ISWLogger logger, Uri[] hostUri)
            : base(logger, hostUri)
        {
        }

        protected override void ConfigureServiceHost(ServiceHost serviceHost)
        {
            serviceHost.Description.Behaviors.Add(new GenericErrorHandlingBehaviour(Logger));
            // A lambda is used because HostListService's only constructor takes a logger.
            serviceHost.ConfigureInstanceFactory(() => new HostListService(Logger));
        }
    }
}
