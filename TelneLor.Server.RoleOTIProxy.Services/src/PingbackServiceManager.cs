/*
 * Hosts the pingback service. The manager keeps the echo URL pattern and the settings cache, adds
 * the shared error-handling behaviour to the host, and hands both values to every service instance
 * its factory builds.
 */
namespace TelneLor.Server.RoleOTIProxy.Services.Implementation
{
    using System;
    using System.ServiceModel;
    using TelneLor.Server.Common;
    using TelneLor.Server.Common.Services;
    using TelneLor.Server.Common.WcfServiceHelpers;
    using TelneLor.Server.Interfaces;

    public class PingbackServiceManager : ServiceHostManagerBase<PingbackService.PingbackService, Exception>
    {
        private string _echoServiceUrl;
        private ISettingsCache _settingsCache;

        public PingbackServiceManager(ISWLogger logger, Uri[] hostUri, string echoServiceUrl, ISettingsCache settingsCache)
            : base(logger, hostUri)
        {
            // Both are stored as given, without null checks, and are read only when instances are
            // created, not here.
            this._echoServiceUrl = echoServiceUrl;
            this._settingsCache = settingsCache;
        }

        protected override void ConfigureServiceHost(ServiceHost serviceHost)
        {
            GenericErrorHandlingBehaviour errorHandlingBehaviour = new GenericErrorHandlingBehaviour(this.Logger);
            serviceHost.Description.Behaviors.Add(errorHandlingBehaviour);

            serviceHost.ConfigureInstanceFactory(
                () => {
                    PingbackService.PingbackService service = new PingbackService.PingbackService(
                        this.Logger,
                        this._echoServiceUrl,
                        this._settingsCache);
                    return service;
                });
        }

        /// <summary>
        /// Only the cache reference is cleared here; the cache object itself is not disposed, and
        /// base cleanup runs afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this._settingsCache = null;

            base.Dispose(disposing);
        }
    }
}
