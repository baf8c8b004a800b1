/*
 * Hosts the central server endpoint on the given URIs through the shared service host manager
 * base, with AuthenticationError as its fault type. Starting loads the client certificate
 * validator before the host opens. Stopping unloads it only after the host has closed, so the
 * validator is in place for as long as the host can accept calls. Each service instance is built
 * by CreateCentralServerObject, which hands it the settings cache, the logger and two ticket
 * refresh values taken from the application settings.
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
    public class CentralServiceManager: ServiceHostManagerBase<CentralServer, AuthenticationError>
    {
        /// <summary>
        /// Held only so that it can be passed into each CentralServer instance this manager
        /// creates.
        /// </summary>
        private readonly ISettingsCache _settingCache;

        public CentralServiceManager(ISettingsCache settingCache, ISWLogger logger, Uri[] hostUri)
            : base(logger, hostUri)
        {
            _settingCache = settingCache;
        }

        public override bool Start()
        {
            // Loaded before base.Start so it is already in place when the host begins accepting
            // connections.
            WcfClientCertificateValidator.Load();
            var result = base.Start();
            return result;
        }

        public override void Stop()
        {
            base.Stop();
            // Unloaded after base.Stop, the reverse of the order used in Start.
            WcfClientCertificateValidator.Unload();
        }

        internal CentralServer CreateCentralServerObject()
        {
            // Each refresh value is read by setting name, with the CentralServer default passed as
            // the fallback argument. GetLicenseMethod is a lambda, so the license is fetched each
            // time the server invokes it rather than once here.
            return new CentralServer(_settingCache, Logger)
            {
                AuthenticationTicketRefreshIntervalInMinutes =
                    ReadIntAppSetting("AuthenticationTicketRefreshIntervalInMinutes",
                            CentralServer.DefaultAuthenticationTicketRefreshIntervalInMinutes),
                AuthenticationTicketRefreshAttempts =
                    ReadIntAppSetting("AuthenticationTicketRefreshAttempts",
                                CentralServer.DefaultAuthenticationTicketRefreshAttempts),
                GetLicenseMethod = () => BusinessObjects.License.GetLicense()
            };
        }

        protected override void ConfigureServiceHost(ServiceHost serviceHost)
        {
            serviceHost.Description.Behaviors.Add(new GenericErrorHandlingBehaviour(Logger));
            // Passes CreateCentralServerObject as the instance factory, so the host's service
            // instances come from that method with the settings above applied.
            serviceHost.ConfigureInstanceFactory(CreateCentralServerObject);
        }
    }
}
