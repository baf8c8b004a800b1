/*
 * Hosts the CSLA data portal over WCF. Start builds an HTTPS base address from the registered
 * ServerSettings, opens a ServiceHost for SecuredWcfPortal, logs each endpoint address, and then
 * registers a CslaServiceProtection instance with the service provider. Start and Stop share one
 * static host field, so Stop closes whatever host the last Start opened. Failures in either
 * direction are logged instead of thrown, and Start reports its failure through a false return.
 */
using System;
using System.Linq;
using System.ServiceModel;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.BusinessObjects;
using static TelneLor.Server.BusinessObjects.CslaSecurityHelper;
using TelneLor.Server.Common.ServiceProvider;

namespace TelneLor.Server.Executive
{
    public static class CslaDataPortalServer
    {
        /// <summary>
        /// The single shared host; each Start replaces it without closing a previous one.
        /// </summary>
        private static ServiceHostBase _serviceHost;

        public static bool Start(ISWLogger logger)
        {
            return CreateAndOpenServiceHost(logger);
        }

        public static void Stop(ISWLogger logger)
        {
            CloseServiceHost(logger);
        }

        private static bool CreateAndOpenServiceHost(ISWLogger logger)
        {
            bool result = true;
            try
            {
                var settings = ServiceProvider.GetOrRegisterObject<ServerSettings>();
                Uri baseAddress = new Uri(string.Format("https://{0}:{1}/{2}",
                    settings.HostName, settings.Port, CommonConstants.CSLAEndPointPath), UriKind.Absolute);

                _serviceHost = new ServiceHost((typeof(SecuredWcfPortal)), baseAddress);
                _serviceHost.Open();
                _serviceHost.Description.Endpoints.ToList().ForEach(ep => logger.Info(ep.Address.ToString()));
                logger.Info("CSLA Data Portal server has started with user authentication using SecuredWcfPortal.");
		
                // register service to check message from client for csla
                ServiceProvider.Instance.RegisterService(typeof(CslaServiceProtection), new CslaServiceProtection());
                logger.Info("CSLA service protection registered.");
            }
            catch (Exception e)
            {
                // Any failure (settings, URI, Open, registration) ends here; if Open throws, the
                // protection service is never registered because that step comes after it.
                logger.ErrorFormat("Failed to start CSLA Data Portal server. Error: {0}, StackTrace: {1}", e.Message, e.StackTrace);
                result = false;
            }

            return result;
        }

        private static void CloseServiceHost(ISWLogger logger)
        {
            try
            {
                // Only an Opening or Opened host is closed; a Faulted or already Closed host is
                // skipped, since WCF's Close throws on a faulted object.
                if (_serviceHost != null && (CommunicationState.Opening == _serviceHost.State || CommunicationState.Opened == _serviceHost.State))
                {
                    _serviceHost.Close();
                    logger.Info("CSLA Data Portal server has stopped.");
                }
            }
            catch (Exception e)
            {
                logger.ErrorFormat("There was an error upon stopping CentralServer CSLA Data Portal server. Error: {0}, StackTrace: {1}", e.Message, e.StackTrace);
                // The field is cleared only when Close throws; after a normal close it keeps the
                // closed host, which the state check above then ignores.
                _serviceHost = null;
            }
        }
    }
}
