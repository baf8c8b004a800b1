using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using Csla.Rules;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole
{
    public static partial class Utils
    {
        /// <summary>
        /// Shows a message box owned by the given window.
        /// </summary>
        public static DialogResult MessageBoxShow(IWin32Window owner, string messageText, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, messageText, caption, buttons, icon);
        }

        /// <summary>
        /// Rights of the signed-in user over the Central Server's users.
        /// </summary>
        public static class CentralServerUser
        {
            /// <summary>
            /// Throws a SecurityException when the signed-in user may not read the Central
            /// Server's users.
            /// </summary>
            public static void EnsureCanRead()
            {
                if (!BusinessRules.HasPermission(AuthorizationActions.GetObject, typeof(LicensedUser)))
                {
                    throw new SecurityException("The signed-in user is not allowed to read the Central Server users.");
                }
            }
        }

        /// <summary>
        /// The Central Server's users as the server returns them.
        /// </summary>
        public static class CentralServerUsersProxy
        {
            /// <summary>
            /// The server's active users, in the server's order.
            /// </summary>
            public static List<CentralServerLicensedUser> GetCentralServerLicensedUsers()
            {
                return LicensedUserList.GetLicensedUsers()
                    .Select(user => CentralServerLicensedUser.FromLoginName(user.LoginName))
                    .ToList();
            }
        }
    }
}
