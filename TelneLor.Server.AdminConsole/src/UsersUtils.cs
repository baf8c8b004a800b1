/*
 * Static helpers that compare user ids with the signed-in ServerIdentity taken from
 * Csla.ApplicationContext. One reloads that identity's login name, last password change and admin
 * flag from its role's licensed-user record; the other checks whether a grid selection includes
 * the signed-in user.
 */
using System;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using Infragistics.Win.UltraWinGrid;

namespace TelneLor.Server.AdminConsole
{
    class UsersUtils
    {

        private static readonly ISWLogger _log = new SWLogger();
        public static ServerIdentity SetCurrentUserProperties(Guid editedUserId)
        {
            var currentUser = (ServerIdentity)Csla.ApplicationContext.User.Identity;
            // Only an edit of the signed-in user refreshes the identity; any other id returns
            // null, so callers can tell nothing was refreshed.
            if (currentUser.UserId != editedUserId)
                return null;

            ILicensedUser licensedUser = null;

            // IdentityType chooses which role's LicensedUser loader is used.
            if (currentUser.IdentityType == typeof(TelneLor.Server.RoleCentralServer.BusinessObjects.Identity))
            {
                licensedUser = TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.GetLicensedUser(currentUser.UserId, String.Empty);
            }
            else if (currentUser.IdentityType == typeof(TelneLor.Server.RoleMobileGateway.BusinessObjects.Identity))
            {
                licensedUser = TelneLor.Server.RoleMobileGateway.BusinessObjects.LicensedUser.GetLicensedUser(currentUser.UserId, String.Empty);
            }
            else
            {
                Exception ex = new Exception(String.Format("Invalid identity type found: {0}. Terminating TelneLor Administration Console.", currentUser.GetType().FullName));
                _log.Error(ex.Message);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, Common.ExceptionHandler.PostExceptionAction.Continue);
            }

            // The values are written onto the identity object held by the application context, and
            // that same object is returned.
            currentUser.LoginName = licensedUser.LoginName;
            currentUser.LastPasswordChange = licensedUser.PasswordLastModifiedUtc;
            currentUser.IsAdministrator = licensedUser.Admin;

            return currentUser;
        }

        public static bool IsCurrentUserIdSelected(UltraGrid grid, string columnKeyUserID)
        {
            // A null grid counts as no selection.
            if (grid == null)
                return false;

            var user = (ServerIdentity)Csla.ApplicationContext.User.Identity;
            var userId = user.UserId;

            // One matching selected row is enough; each cell value is cast straight to Guid, so
            // the column must hold Guids.
            foreach (UltraGridRow row in grid.Selected.Rows)
            {
                if ((Guid)row.GetCellValue(columnKeyUserID) == userId)
                    return true;
            }
            return false;
        }
    }
}
