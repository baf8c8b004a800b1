/*
 * Client-side WCF data portal proxy that checks permissions locally before forwarding Create,
 * Fetch, Update and Delete through the base WcfProxy. Calls count as local, and skip every check,
 * when a CslaSecurityHelper.CslaServiceProtection service is registered. Otherwise the current
 * user must pass CheckUserAuthorization, and any operation other than Fetch or Execute also needs
 * an administrator identity. GetChannelFactory builds an HTTPS binding with Windows credentials
 * when a data portal URL is configured, and otherwise falls back to the configured endpoint.
 */
using Csla;
using Csla.Server;
using Csla.Server.Hosts;
using Csla.DataPortalClient;
using System;
using System.Security.Principal;
using Csla.Core;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common.ServiceProvider;
using System.Linq;
using TelneLor.Server.Strings;
using System.ServiceModel;
using System.ServiceModel.Security;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.BusinessObjects
{
    public class SecuredWcfPortalClient : WcfProxy, IDataPortalServer
    {
        private static readonly ISWLogger log = new SWLogger();
        private const int MaxQuotas = int.MaxValue;

        private static object syncLock = new object();

         /// <summary>
         /// The whole check runs under one static lock, so concurrent callers across all instances
         /// are serialized while the service lookup and authorization run.
         /// </summary>
         internal void CheckPermission(DataPortalEventArgs obj)
        {
           

         lock (syncLock)
         {
            // The presence of the protection service in the ServiceProvider is the only thing that
            // marks a call as local; its value is not otherwise used.
            bool isLocalCall = ServiceProvider.Instance.GetService<CslaSecurityHelper.CslaServiceProtection>() != null;

            if (isLocalCall)
            {
                return;
            }
            CslaSecurityHelper.CheckUserAuthorization(ApplicationContext.User, obj.ObjectType);
            // Example: saving a business object arrives as Update and needs an administrator,
            // while saving a command object arrives as Execute and needs only the authorization
            // check.
            if (obj.Operation != DataPortalOperations.Fetch && obj.Operation != DataPortalOperations.Execute)
            {
                //do all the other checks (from WcfPortal, but do not do this special check on READ-ONLY functions....
                if (!((ServerIdentity)(ApplicationContext.User.Identity)).IsAdministrator)
                {
                        var logMessage = String.Format("User '{0}' is not administrator. Operation '{1}' is not allowed.", ApplicationContext.User.Identity.Name, obj.Operation);
                        log.Warn(logMessage);
                        EventLogger.Instance.LogWarning(logMessage, EventLogger.EventId.SERVICE_ERROR);
                        // The log names the user and the operation, but the thrown exception
                        // carries only the resource text wrapped in a HandledException.
                        throw new UnauthorizedAccessException(Resources.DWLIBCODE_LK0_1, new HandledException(Resources.DWLIBCODE_LK0_1));
                }

            }
         }
        }

         /// <summary>
         /// Returns the channel factory to use for communicating with the remote service.
         /// </summary>
         protected override ChannelFactory<IWcfPortal> GetChannelFactory()
         {
             // A non-empty DataPortalUrlString selects an explicit binding; an empty one uses the
             // endpoint configuration instead.
             if (!string.IsNullOrEmpty(ApplicationContext.DataPortalUrlString))
             {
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

                 // Windows credential type makes the HTTPS channel authenticate as the calling
                 // Windows account.
                 binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
                 var factory = new ChannelFactory<IWcfPortal>(binding, new EndpointAddress(ApplicationContext.DataPortalUrl));
                 return factory;
             }
             // Falls back to a factory created from the endpoint configuration named by
             // base.EndPoint, so binding and address come from configuration.
             return new ChannelFactory<IWcfPortal>(base.EndPoint);
         }

        #region IDataPortalServer Members
        DataPortalResult IDataPortalServer.Create(Type objectType, object criteria, DataPortalContext context)
        {
            CheckPermission(new DataPortalEventArgs(context, objectType, DataPortalOperations.Create));
            return base.Create(objectType, criteria, context);
        }

        DataPortalResult IDataPortalServer.Fetch(Type objectType, object criteria, DataPortalContext context)
        {
            CheckPermission(new DataPortalEventArgs(context, objectType, DataPortalOperations.Fetch));
            return base.Fetch(objectType, criteria, context);
        }

        DataPortalResult IDataPortalServer.Update(object obj, DataPortalContext context)
        {
            // Command objects are mapped to Execute so they escape the administrator requirement;
            // a null obj throws NullReferenceException at GetType before any check.
            CheckPermission(new DataPortalEventArgs(context, obj.GetType(), obj is ICommandObject ? DataPortalOperations.Execute : DataPortalOperations.Update));
            return base.Update(obj, context);
        }

        DataPortalResult IDataPortalServer.Delete(Type objectType, object criteria, DataPortalContext context)
        {

            CheckPermission(new DataPortalEventArgs(context, objectType, DataPortalOperations.Delete));
            return base.Delete(objectType, criteria, context);
        }

        #endregion
    }
}
