/*
 * Server-side WCF data portal host that runs authorization checks before passing each request to
 * CSLA's WcfPortal. Every explicit IWcfPortal operation first calls
 * CslaSecurityHelper.CheckUserAuthorization with the caller's principal and the object type.
 * Create and Delete then demand an administrator, Update demands either a command whose base type
 * is a secured command base or an administrator, and Fetch adds no further check.
 */
namespace TelneLor.Server.BusinessObjects
{
    using System;
    using System.Security.Principal;

    using Csla.Core;
    using Csla.Server.Hosts;
    using Csla.Server.Hosts.WcfChannel;
    using TelneLor.Server.Common;
    using TelneLor.Server.Common.EventLogger;
    using TelneLor.Server.Common.ServiceProvider;
    using TelneLor.Server.Interfaces;
    using TelneLor.Server.Strings;

    using IPrincipal = System.Security.Principal.IPrincipal;

    public class SecuredWcfPortal : WcfPortal, IWcfPortal
    {
        #region Logger

        private static readonly ISWLogger log = new SWLogger();

        #endregion

        #region Methods

        /// <summary>
        /// Command objects are judged by their type rather than the user, while everything else,
        /// including the null that Create and Delete pass in, requires the principal's identity to
        /// be an administrator.
        /// </summary>
        internal void CheckPermission(Csla.Server.DataPortalContext context, object obj)
        {
            var commandObject = obj as ICommandObject;
            if (commandObject != null)
            {
                // Only the immediate BaseType is tested, so a command deriving from an
                // intermediate class is judged by that intermediate class.
                if (!CslaSecurityHelper.IsSecuredCommandBase(obj.GetType().BaseType))
                {
                    var errorMessage = string.Format(Resources.DWLIBCODE_LK0_2, obj.GetType().Name);
                    log.Error(errorMessage);
                    EventLogger.Instance.LogError(errorMessage, EventLogger.EventId.SERVICE_ERROR);
                    throw new UnauthorizedAccessException(errorMessage);
                }
            }
            else
            {
                // The cast throws InvalidCastException if the principal carries any identity type
                // other than ServerIdentity.
                var identity = (ServerIdentity)context.Principal.Identity;
                if(!identity.IsAdministrator)
                {
                        log.Warn(Resources.DWLIBCODE_LK0_1);
                        EventLogger.Instance.LogWarning(Resources.DWLIBCODE_LK0_1, EventLogger.EventId.SERVICE_ERROR);
                        throw new UnauthorizedAccessException(Resources.DWLIBCODE_LK0_1, new HandledException(Resources.DWLIBCODE_LK0_1));
                }
            }
        }
        
        #endregion

        #region IWcfPortal Members

        WcfResponse IWcfPortal.Create(CreateRequest request)
        {
          CslaSecurityHelper.CheckUserAuthorization(request.Context.Principal, request.ObjectType);
          // Passing null makes CheckPermission take the administrator branch.
          this.CheckPermission(request.Context, null);
            return base.Create(request);
        }

        WcfResponse IWcfPortal.Delete(DeleteRequest request)
        {
         CslaSecurityHelper.CheckUserAuthorization(request.Context.Principal, request.ObjectType);
         this.CheckPermission(request.Context, null);
            return base.Delete(request);
        }

        WcfResponse IWcfPortal.Fetch(FetchRequest request)
        {
         CslaSecurityHelper.CheckUserAuthorization(request.Context.Principal, request.ObjectType);
             // Fetch skips CheckPermission, so a non-administrator may read once
             // CheckUserAuthorization passes.
             return base.Fetch(request);
        }

        WcfResponse IWcfPortal.Update(UpdateRequest request)
        {
            // A null object sends a null type to the authorization check and is then treated as a
            // non-command, which needs an administrator.
            CslaSecurityHelper.CheckUserAuthorization(request.Context.Principal, request.Object == null ? null : request.Object.GetType());
            this.CheckPermission(request.Context, request.Object);
            return base.Update(request);
        }
        #endregion
    }
}
