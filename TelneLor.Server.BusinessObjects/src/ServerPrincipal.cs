/*
 * Signs a client in to a remote server through the CSLA data portal and stores the resulting
 * principal in ApplicationContext.User. One Authenticate overload takes a user name and password,
 * and picks the endpoint path by whether the credentials are of the Windows kind. The other takes
 * a server certificate thumbprint and always uses the standard endpoint. Both point the data
 * portal at the SecuredWcfPortalClient proxy and the built URL before fetching an identity of type
 * T, and these settings stay in place for later portal calls. On AccessGranted the identity is
 * wrapped in a ServerPrincipal; otherwise an UnauthenticatedPrincipal is stored, and the result
 * code is returned either way.
 */
using System;
using Csla;
using System.Security.Principal;
using System.ServiceModel;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.Common.AuthenticationHelpers;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.BusinessObjects
{
    [Serializable()]
    public class ServerPrincipal : MarshalByRefObject, IPrincipal
    {
        #region IPrincipal Members

        public IIdentity Identity
        {
            get;
            private set;
        }

        /// <summary>
        /// Internal, so within this assembly principals are created by the Authenticate methods
        /// after access has been granted.
        /// </summary>
        internal ServerPrincipal(IIdentity identity)
        {
            Identity = identity;
        }

        #endregion

        private static readonly ISWLogger log = new SWLogger();

        /// <summary>
        /// The password delegate is called twice, once for the Windows check and once for the fetch
        /// criteria. It must return the same value both times.
        /// </summary>
        public static AuthenticationResultCode Authenticate<T>(string userName, Func<string> password, string server, int port) where T : IdentityBase
        {
            log.InfoFormat("Authenticate, UserName: '{0}', Server: '{1}', Port: '{2}'", userName, server, port);

            var isCredentialsForWindowsAuthType = WindowsAuthenticationHelper.IsCredentialsForWindowsAuthType(userName, password());
            var uriString = (!isCredentialsForWindowsAuthType)
                                ? string.Format("https://{0}:{1}/{2}", server, port, CommonConstants.CSLAEndPointPath)
                                : string.Format("https://{0}:{1}/{2}", server, port, CommonConstants.AdWindowsCSLAEndPointPath);

            log.DebugFormat("Uri used for CSLA communication: {0}", uriString);
            Uri uri;
            // Checked before any data portal setting is changed, so a malformed server name leaves
            // the existing proxy, URL and user untouched.
            if (!Uri.TryCreate(uriString, UriKind.Absolute, out uri))
            {
                throw new EndpointNotFoundException();
            }

            ApplicationContext.DataPortalProxy = "TelneLor.Server.BusinessObjects.SecuredWcfPortalClient, TelneLor.Server.BusinessObjects";
            ApplicationContext.DataPortalUrlString = uriString;

            // Exceptions from the fetch are not caught here. They reach the caller with
            // ApplicationContext.User still unchanged.
            T identity = DataPortal.Fetch<T>(new Csla.Security.UsernameCriteria(userName, password()));

            if (identity.ResultCode == AuthenticationResultCode.AccessGranted)
            {
                string userAuthenticatedMessage = string.Format("Authenticate: Successfully authenticated UserName: '{0}', Type: '{1}'", identity.LoginName, identity.GetType().FullName);
                log.InfoFormat(userAuthenticatedMessage);
                EventLogger.Instance.LogInfo(userAuthenticatedMessage, EventLogger.EventId.ApiAuthentication);

                // Only a granted identity becomes a ServerPrincipal, through ServerIdentity.
                ApplicationContext.User = new ServerPrincipal(new ServerIdentity(identity));
            }
            else
            {
                string message;

                // The Windows-type message leaves out the user name and reports only the result
                // code.
                if (!isCredentialsForWindowsAuthType)
                {
                    message = string.Format("Authenticate: Authentication of UserName '{0}' failed with error code '{1}'", userName, identity.ResultCode);
                }
                else
                {
                    message = string.Format("Authenticate: Authentication of with Windows Authentication type failed with error code '{0}'", identity.ResultCode);
                }

                log.InfoFormat(message);
                EventLogger.Instance.LogWarning(message, EventLogger.EventId.ApiAuthentication);

                // A failed attempt replaces any user set by an earlier successful call.
                ApplicationContext.User = new Csla.Security.UnauthenticatedPrincipal();
            }

            return identity.ResultCode;
        }

        public static AuthenticationResultCode Authenticate<T>(string serverCertificateThumbprint, string server, int port) where T : IdentityBase
        {
            log.InfoFormat("Authenticate, Certificate: '{0}', Server: '{1}', Port: '{2}'", serverCertificateThumbprint, server, port);

            string uriString = string.Format("https://{0}:{1}/{2}", server, port, CommonConstants.CSLAEndPointPath);

            Uri uri;
            if (!Uri.TryCreate(uriString, UriKind.Absolute, out uri))
            {
                throw new EndpointNotFoundException();
            }

            ApplicationContext.DataPortalProxy = "TelneLor.Server.BusinessObjects.SecuredWcfPortalClient, TelneLor.Server.BusinessObjects";
            ApplicationContext.DataPortalUrlString = uriString;

            // The thumbprint string alone is the fetch criteria, and no password is involved.
            T identity = DataPortal.Fetch<T>(serverCertificateThumbprint);

            if (identity.ResultCode == AuthenticationResultCode.AccessGranted)
            {
                string userAuthenticatedMessage = string.Format("Authenticate: Successfully authenticated UserName: '{0}', Type: '{1}'", identity.LoginName, identity.GetType().FullName);
                log.InfoFormat(userAuthenticatedMessage);
                EventLogger.Instance.LogInfo(userAuthenticatedMessage, EventLogger.EventId.ApiAuthentication);

                ApplicationContext.User = new ServerPrincipal(new ServerIdentity(identity));
            }
            else
            {
                string message = string.Format("Authenticate: Authentication of Certificate '{0}' failed with error code '{1}'", serverCertificateThumbprint, identity.ResultCode);

                log.InfoFormat(message);
                EventLogger.Instance.LogWarning(message, EventLogger.EventId.ApiAuthentication);

                ApplicationContext.User = new Csla.Security.UnauthenticatedPrincipal();
            }

            return identity.ResultCode;
        }

        #region IPrincipal Members

        /// <summary>
        /// Always false, so any role check against this principal is denied.
        /// </summary>
        public bool IsInRole(string role)
        {
            return false;
        }

        #endregion
    }
}
