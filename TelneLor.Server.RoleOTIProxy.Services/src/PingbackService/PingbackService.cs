/*
 * Checks proxy connectivity when a caller asks for it. CheckOtiProxyConnectivity logs the caller's
 * address, ProcessRequest fetches the echo service's reply for the given session URL, and
 * ProcessResults turns the outcome into a status code. That code is saved in the
 * connectivity-state setting and the JSON reply is returned to the caller. Request and parsing
 * failures are not thrown; they become one of two error status codes in the reply. Each call is
 * served by a new instance.
 */
namespace TelneLor.Server.RoleOTIProxy.Services.Implementation.PingbackService
{
    using System;
    using System.IO;
    using System.Net;
    using System.ServiceModel;
    using TelneLor.Server.Common;
    using TelneLor.Server.Common.Services;
    using TelneLor.Server.Interfaces;
    using TelneLor.Server.RoleOTIProxy.Common.Pingback;
    using TelneLor.Server.ServiceContracts.RoleOTIProxy.PingbackService;
    using Newtonsoft.Json;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple, Namespace = "http://www.valtemex.com/telnelor/oti/centralserver")]
    public class PingbackService : ServiceBase<Exception>, IPingbackService
    {
        /// <summary>
        /// Echo service URL pattern. The following parameter is supposed to be substituted: OTISession URL
        /// </summary>
        private string _echoServiceUrl;

        /// <summary>
        /// Holds reference to current settings cache.
        /// </summary>
        private ISettingsCache _settingsCache;

        public PingbackService(ISWLogger logger, string echoServiceUrl, ISettingsCache settingsCache) : base(logger)
        {
            this._echoServiceUrl = echoServiceUrl;
            this._settingsCache = settingsCache;
        }

        protected override string ServerRoleName
        {
            get { return "OTIProxy"; }
        }

        /// <summary>
        /// Base-class failures surface as plain exceptions, matching the Exception fault type this
        /// service declares.
        /// </summary>
        protected override void ThrowGeneralFaultException(string message)
        {
            throw new Exception(message);
        }

        public string CheckOtiProxyConnectivity(string otisessionBaseUrl)
        {
            string clientIp = GetClientAddress();

            this.Logger.InfoFormat("PingbackService - Checking oti proxy connectivity. Client address: {0}, Request address: {1}", clientIp, otisessionBaseUrl);

            string jsonResponse = string.Empty;
            // jsonResponse starts empty and is filled only when the echo call returns a readable
            // stream.
            bool requestSuccess = this.ProcessRequest(otisessionBaseUrl, clientIp, ref jsonResponse);
            jsonResponse = this.ProcessResults(otisessionBaseUrl, requestSuccess, jsonResponse, clientIp);
            return jsonResponse;
        }

        /// <summary>
        /// On success the echo service's JSON is returned unchanged and only its status code is
        /// stored; otherwise the reply is replaced with a generated one. The stored value is the
        /// enum's integer written as a decimal string, and Save runs on every path.
        /// </summary>
        private string ProcessResults(string otisessionBaseUrl, bool requestSuccess, string jsonResponse, string clientIp)
        {
            ISetting connectionSetting = _settingsCache.GetSetting(CommonConstants.OTIProxy_AgentConnectionConnectivityState);

            if (requestSuccess)
            {
                try
                {
                    PingbackResponseMessage response = JsonConvert.DeserializeObject<PingbackResponseMessage>(jsonResponse);
                    connectionSetting.Value = ((int)response.StatusCode).ToString();
                }
                catch (Exception ex)
                {
                    this.Logger.ErrorFormat("Exception caught during deserializing echo service response. Client address: {0}, Request address: {1}, Exception message: {2}, Stack trace: {3}, Echo service response: {4}", clientIp, otisessionBaseUrl, ex.Message, ex.StackTrace, jsonResponse);

                    // A reply that cannot be parsed counts as the proxy being unreachable, even
                    // though the echo service itself answered.
                    PingbackResponseMessage errorResponse = new PingbackResponseMessage(PingbackStatusCode.ProxyUnreachable);
                    jsonResponse = JsonConvert.SerializeObject(errorResponse);

                    connectionSetting.Value = ((int)PingbackStatusCode.ProxyUnreachable).ToString();
                }
            }
            else
            {
                // When no readable reply arrives at all, the echo service rather than the proxy is
                // treated as unreachable.
                PingbackResponseMessage errorResponse = new PingbackResponseMessage(PingbackStatusCode.EchoServiceUnreachable);
                jsonResponse = JsonConvert.SerializeObject(errorResponse);

                connectionSetting.Value = ((int)PingbackStatusCode.EchoServiceUnreachable).ToString();
            }

            connectionSetting.Save();
            return jsonResponse;
        }

        /// <summary>
        /// Returns true only when a response stream was read. On an exception or a null stream,
        /// jsonResponse keeps the value the caller passed in.
        /// </summary>
        private bool ProcessRequest(string otisessionBaseUrl, string clientIp, ref string jsonResponse)
        {
            bool requestSuccess = false;

            // create service request
            try
            {
                this.Logger.InfoFormat("PingbackService - Establishing connection with TelneLor echo service. Client address: {0}, Request address: {1}", clientIp, otisessionBaseUrl);
                // The session URL replaces the {0} placeholder of the configured pattern; a
                // pattern without a placeholder ignores it.
                WebRequest echoServiceRequest = WebRequest.Create(string.Format(this._echoServiceUrl, otisessionBaseUrl));

                echoServiceRequest.Method = "GET";
                echoServiceRequest.Timeout = 1000 * 200; // 200 seconds
                echoServiceRequest.ContentLength = 0;

                // GetResponse throws on connection failures and HTTP error statuses, and the catch
                // below turns those into a false result.
                WebResponse echoServiceResponse = echoServiceRequest.GetResponse();
                Stream dataStream = echoServiceResponse.GetResponseStream();

                if (dataStream != null)
                {
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        jsonResponse = reader.ReadToEnd();
                    }

                    this.Logger.InfoFormat("PingbackService - Successfully established connection with TelneLor echo service. Client address: {0}, Request address: {1}. Response message: {2}", clientIp, otisessionBaseUrl, jsonResponse);
                    requestSuccess = true;
                }
            }
            catch (Exception ex)
            {
                requestSuccess = false;

                this.Logger.ErrorFormat("Exception caught during receiving echo service response. Client address: {0}, Request address: {1}, Exception message: {2}, Stack trace: {3}", clientIp, otisessionBaseUrl, ex.Message, ex.StackTrace);
            }

            return requestSuccess;
        }

        private static string GetClientAddress()
        {
            // This must run on the thread of the service operation, because
            // OperationContext.Current belongs to the call being handled.
            OperationContext context = OperationContext.Current;
            var prop = context.IncomingMessageProperties;
            var endpoint = prop[System.ServiceModel.Channels.RemoteEndpointMessageProperty.Name] as System.ServiceModel.Channels.RemoteEndpointMessageProperty;
            // A value that is not a RemoteEndpointMessageProperty yields (unknown).
            if (endpoint != null)
                return endpoint.Address;
            return "(unknown)";
        }
    }
}
