/*
 * Returns one CentralServerLicensedUser per selected grid row, in selection order. Each is built
 * with FromLoginName from the row's login-name cell; a cell value that is not a string is passed
 * as null.
 */
using System.Collections.Generic;
using System.Linq;
using Infragistics.Win.UltraWinGrid;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public partial class CentralServerUsersControl
    {
        /// <summary>
        /// The users selected in the grid, by their login names.
        /// </summary>
        public List<CentralServerLicensedUser> GetSelectedGridCentralServerLicensedUsers()
        {
            return ultraGridCentralServerUsers.Selected.Rows
                .Cast<UltraGridRow>()
                .Select(row => CentralServerLicensedUser.FromLoginName(row.GetCellValue(ColumnKeyUsersLoginName) as string))
                .ToList();
        }
    }
}
