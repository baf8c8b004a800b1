/*
 * Supplies the channel factory this data-portal proxy uses to talk to a paired remote server. It
 * reads ServerSettings from the service provider and refuses to continue until pairing is
 * configured and a client certificate thumbprint is stored. It then targets an HTTPS endpoint
 * built from the configured CSLA host name, port and path. Every message size and reader quota is
 * raised to int.MaxValue so large serialized object graphs are not cut off by the WCF default
 * limits.
 */
using Csla.DataPortalClient;
using Csla.Server.Hosts;
using System;
using System.Resources;
using System.ServiceModel;
using System.ServiceModel.Security;
using Csla.Server;
using Csla.Core;
using System.Security.Principal;
using TelneLor.Server;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.BusinessObjects;

namespace TelneLor.Server.BusinessObjects
{
    public class OtiWcfDataPortalClient : WcfProxy
    {
        private const int MaxQuotas = int.MaxValue;

        /// <summary>
        /// Returns the channel factory to use for communicating
        /// with the remote service.
        /// </summary>
        protected override ChannelFactory<IWcfPortal> GetChannelFactory()
        {
            var settings = ServiceProvider.GetOrRegisterObject<ServerSettings>();
            // Both guards throw a plain Exception before any binding is built, so no channel can
            // be opened to a server that is not yet paired.
            if (!settings.RemoteOtiProxyConfigured)
            {
                throw new Exception("Pairing with remote server is not established yet");
            }

            if(string.IsNullOrEmpty(settings.CurrentCertificateThumbprint))
            {
                throw new Exception("Certificate for client credentials was not created yet");
            }
           
            // Transport mode means HTTPS; unlike SecuredWcfPortalClient, this binding sets no
            // Windows client credential type.
            BasicHttpBinding binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport)
            {
                MaxReceivedMessageSize = MaxQuotas,
                MaxBufferPoolSize = MaxQuotas,
                MaxBufferSize = MaxQuotas,
                ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas()
                {
                    MaxBytesPerRead = MaxQuotas,
                    MaxDepth = MaxQuotas,
                    MaxArrayLength = MaxQuotas,
                    MaxStringContentLength = MaxQuotas,
                    MaxNameTableCharCount = MaxQuotas
                }
            };
            
            var otiCslaEndpointAddress = (new UriBuilder(Uri.UriSchemeHttps,settings.OtiProxyCslaHostName, settings.OtiProxyCslaPort, CommonConstants.CSLAEndPointPath)).Uri;

            // Each call builds a fresh factory from the settings as they are at that moment.
            var factory = new ChannelFactory<IWcfPortal>(binding, new EndpointAddress(otiCslaEndpointAddress));
            return factory;
        }
    }
}
