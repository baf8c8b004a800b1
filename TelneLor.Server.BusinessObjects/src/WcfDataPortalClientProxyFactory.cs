using System;
using Csla;
using Csla.DataPortalClient;
using Csla.Reflection;
using System.Security.Principal;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.BusinessObjects
{
    /// <summary>
    /// Defines the client DataPortal proxy we will use to communicate with the server.
    /// </summary>
    public class WcfDataPortalClientProxyFactory : IDataPortalProxyFactory
    {
        
        private static readonly TelneLor.Server.Interfaces.ISWLogger log = new Common.SWLogger();
        private static IPrincipal otiPrincipal = null;
        #region Provider Creation

        /// <summary>
        /// Creates an instance of the specified type.
        /// </summary>
        /// <param name="objectType">BusinessObject type for which a Server Side Delegate (DataPortal Proxy) is required.</param>
        /// <returns>A new instance of the channel.</returns>
        public IDataPortalProxy Create(Type objectType)
        {
            Object[] remoteAttributes;

            // base this off of whether an OTI proxy has been configured
            if (ServiceProvider.GetOrRegisterObject<ServerSettings>().RemoteOtiProxyConfigured)
            {
                // Tries signing-in using the certificate
                if (objectType == typeof(ClientCertificateIdentity))
                {
                    // The certificate sign-in itself must go over the OTI channel; returning early
                    // also keeps the fetch below from recursing into this branch.
                    return new OtiWcfDataPortalClient();
                }

                // get the type(s) of the Attributes attached to the object so we can decide what proxy to use.
                remoteAttributes = objectType.GetCustomAttributes(typeof(CslaOtiObjectAttribute), false);

                // Only types marked CslaOtiObject are sent to the remote proxy; all others fall
                // through to the default proxy.
                if (remoteAttributes.Length > 0)
                {
                    log.InfoFormat("Using WCF client proxy for request for CSLA business object {0}", objectType.ToString());
                    // Now retreiving cert with specific store settings for a specific Thumbprint
                    if (otiPrincipal == null)
                    {
                        // The certificate is looked up by thumbprint in the local machine Root
                        // store.
                        var cert = CertificateValidation.GetCertificateByThumbprint(
                            ServiceProvider.GetOrRegisterObject<ServerSettings>().CurrentCertificateThumbprint,
                            System.Security.Cryptography.X509Certificates.StoreName.Root,
                            System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
                        var identity = DataPortal.Fetch<ClientCertificateIdentity>(cert);
                        // Only AccessGranted sets the principal; any other code leaves it null, so
                        // the next OTI request tries to sign in again.
                        if (identity.ResultCode == AuthenticationResultCode.AccessGranted)
                        {
                            string msg = "OTI Proxy Authenticated Successfully";
                            log.InfoFormat(msg);
                            EventLogger.Instance.LogInfo(msg, EventLogger.EventId.FWD_2_CENTRAL_SERVER_SUCCESS);
                            // Set new principal
                            otiPrincipal = new ServerPrincipal(new ServerIdentity(identity));
                        }
                        else
                        {
                            string msg = string.Format(
                                "OTI Proxy Authentication: Authentication of Certificate '{0}' failed with error code '{1}'",
                                ServiceProvider.GetOrRegisterObject<ServerSettings>().CurrentCertificateThumbprint, identity.ResultCode);
                            log.InfoFormat(msg);
                            // A failed sign-in is logged as a warning but still under the success
                            // event id.
                            EventLogger.Instance.LogWarning(msg, EventLogger.EventId.FWD_2_CENTRAL_SERVER_SUCCESS);
                        }
                    }
                    // Set on every OTI request, including to null after a failed sign-in, and the
                    // OTI channel is returned either way.
                    ApplicationContext.User = otiPrincipal;                    
                    return new OtiWcfDataPortalClient();
                }
            }

            //There was no remote Attribute, see which proxy we should use!
            Type proxyType;
            string proxyName = ApplicationContext.DataPortalProxy;
            // Local is special-cased to the in-process proxy; any other value must be a type name,
            // and a name that cannot be loaded throws because throwOnError is true.
            if (proxyName == "Local")
                proxyType = typeof(LocalProxy);
            else
                proxyType = Type.GetType(proxyName, true, true);

            return (IDataPortalProxy)MethodCaller.CreateInstance(proxyType);
        }

        #endregion

        #region Resetting

        public void ResetProxyType()
        {
        }

        #endregion
    }
}
