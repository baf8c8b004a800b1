/*
 * Decides which toolbar tools apply to each management tab, and runs the right action when a tool
 * is clicked. SetupToolbarToolsStrategy fills three lookup tables. Two of them map a tab or
 * tree-node key to a function that returns tool keys, and the third maps a tool key to its click
 * action. The per-tab functions build their lists from admin mode, the grid selection, whether a
 * protected admin user is selected, and the enabled state of the selected users.
 * ultraMainToolbarsManager_ToolClick dispatches through the click table, so
 * SetupToolbarToolsStrategy must run before any tool click is handled.
 * ExportCentralServerLicensedUsers writes the matched users to a CSV file on a background task and
 * reports back on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.RoleCentralServer;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Microsoft.VisualBasic.FileIO;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// The controls whose methods are bound here (gatewaySessionsControl,
        /// centralServerUsersControl, globalHostListControl) must already exist. Those method
        /// groups are bound when the table is filled, and binding one on a null control throws.
        /// Dictionary.Add also throws on a duplicate key, so each key can be registered only once
        /// per table.
        /// </summary>
        private void SetupToolbarToolsStrategy()
        {
            toolbarToolsStrategyDictionary = new Dictionary<string, Func<IEnumerable<string>>>();
            toolbarToolsStrategyDictionary.Add("Key_Users", GetGatewayTabUsersToolbarTools);
            toolbarToolsStrategyDictionary.Add("Key_Sessions", GetSessionTabToolbarTools);
            toolbarToolsStrategyDictionary.Add("Key_Settings", GetSettingsTabToolbarTools);
            // Summary-style and no-license views get an empty tool list rather than being left
            // out, so looking up their key still finds an entry.
            toolbarToolsStrategyDictionary.Add(TabKeySummary, () => Enumerable.Empty<string>());
            toolbarToolsStrategyDictionary.Add(TabKeyUnattendedEndpoints, GetUnattendedTabToolbarTools);
            toolbarToolsStrategyDictionary.Add(TabKeyCentralServerSummary, () => Enumerable.Empty<string>());
            toolbarToolsStrategyDictionary.Add(TabKeyCentralServerUsers, GetCentralServerUsersTabToolbarTools);
            toolbarToolsStrategyDictionary.Add(TabKeyCentralServerSessions, GetCentralServerSessionsTabToolbarTools);
            toolbarToolsStrategyDictionary.Add(TabKeyOTIProxySummary, () => Enumerable.Empty<string>());
            toolbarToolsStrategyDictionary.Add(TabKeyOTIProxySessions, GetOTIProxySessionsTabToolbarTools);
            toolbarToolsStrategyDictionary.Add(TabKeyOTIProxySettings, GetOTIProxySettingsTabToolbarTools);
            toolbarToolsStrategyDictionary.Add(TabKeyCentralServerSettings, GetCentralServerSettingsTabToolbarTools);
            toolbarToolsStrategyDictionary.Add(TabKeyNoLicensesView, () => Enumerable.Empty<string>());
            toolbarToolsStrategyDictionary.Add(TreeNodeKeyNoLicensesViewCentralServer, () => Enumerable.Empty<string>());
            toolbarToolsStrategyDictionary.Add(TreeNodeKeyNoLicensesViewMoblileGateway, () => Enumerable.Empty<string>());
            toolbarToolsStrategyDictionary.Add("Key_Global Hosts", GetGlobalHostsTabToolbarTabs);

            // Second table, covering the same keys as the first. Each function returns a fixed
            // list of tool keys that the name marks as hidden for that tab, and most tabs have
            // none.
            toolbarToolsHiddenButtonsDictionary = new Dictionary<string, Func<IEnumerable<string>>>();
            toolbarToolsHiddenButtonsDictionary.Add("Key_Users", GetTabUsersToolbarHiddenButtons);
            toolbarToolsHiddenButtonsDictionary.Add("Key_Sessions", () => Enumerable.Empty<string>());
            toolbarToolsHiddenButtonsDictionary.Add("Key_Settings", () => Enumerable.Empty<string>());
            toolbarToolsHiddenButtonsDictionary.Add(TabKeySummary, () => Enumerable.Empty<string>());
            toolbarToolsHiddenButtonsDictionary.Add(TabKeyUnattendedEndpoints, () => Enumerable.Empty<string>());
            toolbarToolsHiddenButtonsDictionary.Add(TabKeyCentralServerSummary, () => Enumerable.Empty<string>());
            toolbarToolsHiddenButtonsDictionary.Add(TabKeyCentralServerUsers, () => Enumerable.Empty<string>());
            toolbarToolsHiddenButtonsDictionary.Add(TabKeyCentralServerSessions, GetTabCentralServerSessionToolbarHiddenButtons);
            toolbarToolsHiddenButtonsDictionary.Add(TabKeyOTIProxySummary, () => Enumerable.Empty<string>());
            toolbarToolsHiddenButtonsDictionary.Add(TabKeyOTIProxySessions, GetTabOTIProxySessionToolbarHiddenButtons);
            toolbarToolsHiddenButtonsDictionary.Add(TabKeyOTIProxySettings, () => Enumerable.Empty<string>());
            toolbarToolsHiddenButtonsDictionary.Add(TabKeyCentralServerSettings, () => Enumerable.Empty<string>());
            toolbarToolsHiddenButtonsDictionary.Add(TabKeyNoLicensesView, () => Enumerable.Empty<string>());
            // Both no-license tree-node views list the general refresh tool here; every other tab
            // lists either nothing or user/session tools.
            toolbarToolsHiddenButtonsDictionary.Add(TreeNodeKeyNoLicensesViewCentralServer, () => new string[] { ToolbarToolKeyGeneralRefresh });
            toolbarToolsHiddenButtonsDictionary.Add(TreeNodeKeyNoLicensesViewMoblileGateway, () => new string[] { ToolbarToolKeyGeneralRefresh });
            toolbarToolsHiddenButtonsDictionary.Add("Key_Global Hosts", () => Enumerable.Empty<string>());

            // Tool key to click action, read by ultraMainToolbarsManager_ToolClick. A tool key
            // missing here makes that handler throw.
            toolbarToolsButtonOnClick = new Dictionary<string, Action>();
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersEdit, ToolbarToolKeyUsersEditClick);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersAdd, ToolbarToolKeyUsersAddClick);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersChangePassword, ToolbarToolKeyUsersChangePasswordClick);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersImport, ToolbarToolKeyUsersImportClick);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersDelete, ToolbarToolKeyUsersDeleteClick);
            // Enable and Disable share one handler; the lambda fixes the flag, true for enable and
            // false for disable.
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersEnable, () => ToolbarToolKeyUsersEnableDisableClick(true));
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersDisable, () => ToolbarToolKeyUsersEnableDisableClick(false));
            toolbarToolsButtonOnClick.Add(ToolbarToolKeySessionsDetails, gatewaySessionsControl.ShowSelectedSessionDetails);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeySessionsTerminate, ToolbarToolKeySessionsTerminateClick);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeySettingsEdit, EditSelectedSetting);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGeneralRefresh, RefreshSelectedTabContent);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGeneralLicense, ShowLicenseForm);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGeneralAbout, ShowAboutBox);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersExport, ExportCentralServerLicensedUsers);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersImportAD, ImportADCentralServerLicensedUsers);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersADSyncManager, AdSyncManagerCentralServerLicensedUsers);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersChangeLicense, centralServerUsersControl.ChangeLicenseForUsers);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUsersChangePermissions, centralServerUsersControl.ChangePermissionsForUsers);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGlobalHostsAddFolder, globalHostListControl.AddHostListFolder);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGlobalHostsRenameFolder, globalHostListControl.StartFolderRenaming);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGlobalHostsAdd, globalHostListControl.AddNewGlobalHost);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGlobalHostsEdit, globalHostListControl.EditSelectedGlobalHost);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGlobalHostsDelete, globalHostListControl.DeleteSelectedGlobalHostOrFolder);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGlobalHostsImport, globalHostListControl.GlobalHostImport);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGlobalHostsImportFromAD, globalHostListControl.ImportADHosts);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGlobalHostsExport, globalHostListControl.ExportGlobalHostListHosts);
            // HelpGuidePath is opened through Utils.OpenUrlInBrowser when the help tool is
            // clicked.
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyGeneralHelp, () => Utils.OpenUrlInBrowser(HelpGuidePath));
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUnattendedApprove, ApproveEndpoint);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUnattendedBlock, BlockEndpoint);
            toolbarToolsButtonOnClick.Add(ToolbarToolKeyUnattendedDelete, DeleteEndpoints);
            toolbarToolsButtonOnClick.Add(KeyToolbarPopupMenuItemCopy, globalHostListControl.GlobalHostCopy);
            toolbarToolsButtonOnClick.Add(KeyToolbarPopupMenuItemCut, globalHostListControl.GlobalHostCut);
            toolbarToolsButtonOnClick.Add(KeyToolbarPopupMenuItemPaste, globalHostListControl.GlobalHostPaste);
            // The Add, Import and Sorting popup-menu keys map to empty actions. Clicking them then
            // does nothing here, instead of hitting the unknown-key exception in ToolClick.
            toolbarToolsButtonOnClick.Add(KeyToolbarPopupMenuAdd, () => { });
            toolbarToolsButtonOnClick.Add(KeyToolbarPopupMenuImport, () => { });
            toolbarToolsButtonOnClick.Add(KeyToolbarPopupMenuSorting, () => { });
            toolbarToolsButtonOnClick.Add(KeyToolbarPopupMenuItemUseIPSorting, globalHostListControl.SortHostListByIp);
            toolbarToolsButtonOnClick.Add(KeyToolbarPopupMenuItemSortFolderFirst, globalHostListControl.SortHostListByFolderFirst);
        }

        /// <summary>
        /// Builds the Global Hosts tool list from the tree selection state. Outside admin mode the
        /// list is empty. Traced in admin mode: HostSelected gives Edit, Delete, Copy and Cut.
        /// FolderSelected gives Rename, Delete, Copy, Cut, Add, AddFolder and Export.
        /// RootNodeSelected gives Add, AddFolder and Export, and Unselected gives Add and
        /// AddFolder. All of these come on top of the always-added menu, import and sorting keys.
        /// </summary>
        private IEnumerable<string> GetGlobalHostsTabToolbarTabs()
        {
            List<string> best = new List<string>();

            // Every tool in this tab, including the popup menus and sorting, depends on admin
            // mode.
            if (Utils.IsAdminMode)
            {
                best.Add(KeyToolbarPopupMenuAdd);
                best.Add(KeyToolbarPopupMenuImport);
                best.Add(KeyToolbarPopupMenuSorting);
                best.Add(ToolbarToolKeyGlobalHostsImport);
                best.Add(ToolbarToolKeyGlobalHostsImportFromAD);
                best.Add(KeyToolbarPopupMenuItemSortFolderFirst);
                best.Add(KeyToolbarPopupMenuItemUseIPSorting);
                
                // Paste is offered only when the clipboard holds data in the custom format below.
                // Clipboard.GetDataObject can return null when the clipboard is empty, hence the
                // check.
                IDataObject clipboardData = Clipboard.GetDataObject();

                if (clipboardData != null)
                {
                    if (clipboardData.GetDataPresent("HostListEntries_{DB0708BF-60C4-4DD9-A222-8BEF46F897EE}"))
                    {
                        best.Add(KeyToolbarPopupMenuItemPaste);
                    }
                }

                // Editing applies to a single host, and renaming only to a folder.
                if (globalHostListControl.GlobalHostsTabState == GlobalHostsTabState.HostSelected)
                {
                    best.Add(ToolbarToolKeyGlobalHostsEdit);
                }

                if (globalHostListControl.GlobalHostsTabState == GlobalHostsTabState.FolderSelected)
                {
                    best.Add(ToolbarToolKeyGlobalHostsRenameFolder);
                }

                // Delete, Copy and Cut need a concrete host or folder, so they are left out when
                // nothing is selected or when the root node is selected.
                if (globalHostListControl.GlobalHostsTabState != GlobalHostsTabState.Unselected &&
                    globalHostListControl.GlobalHostsTabState != GlobalHostsTabState.RootNodeSelected)
                {
                    best.Add(ToolbarToolKeyGlobalHostsDelete);
                    best.Add(KeyToolbarPopupMenuItemCopy);
                    best.Add(KeyToolbarPopupMenuItemCut);
                }

                // New hosts and folders are added under a folder or the root, so these are skipped
                // when a host itself is selected.
                if (globalHostListControl.GlobalHostsTabState != GlobalHostsTabState.HostSelected)
                {
                    best.Add(ToolbarToolKeyGlobalHostsAdd);
                    best.Add(ToolbarToolKeyGlobalHostsAddFolder);
                }

                // Export works on a container (root or folder), not on a single host.
                if (globalHostListControl.GlobalHostsTabState == GlobalHostsTabState.RootNodeSelected ||
                    globalHostListControl.GlobalHostsTabState == GlobalHostsTabState.FolderSelected)
                {
                    best.Add(ToolbarToolKeyGlobalHostsExport);
                }
            }

            return best;
        }

        /// <summary>
        /// Fixed list of central-server-only user tools (export, AD import, AD sync, license and
        /// permission changes) registered for the gateway Users tab.
        /// </summary>
        private IEnumerable<string> GetTabUsersToolbarHiddenButtons()
        {
            return new List<string>() { ToolbarToolKeyUsersExport, ToolbarToolKeyUsersImportAD, ToolbarToolKeyUsersADSyncManager, ToolbarToolKeyUsersChangeLicense, ToolbarToolKeyUsersChangePermissions };
        }

        /// <summary>
        /// The session-details tool is listed for the central server sessions tab. The OTI proxy
        /// variant below returns the same single key.
        /// </summary>
        private IEnumerable<string> GetTabCentralServerSessionToolbarHiddenButtons()
        {
            return new List<string>() { ToolbarToolKeySessionsDetails };
        }

        private IEnumerable<string> GetTabOTIProxySessionToolbarHiddenButtons()
        {
            return new List<string>() { ToolbarToolKeySessionsDetails };
        }

        /// <summary>
        /// Gateway Users tab tools. Traced in admin mode: one selected ordinary user gives
        /// ChangePassword, Add, Import, Edit, Delete and the enable/disable tools. Two selected
        /// gives the same minus ChangePassword and Edit. One selected row that is the gateway admin
        /// gives ChangePassword, Add, Import and the enable/disable tools, with no Edit or Delete.
        /// </summary>
        private IEnumerable<string> GetGatewayTabUsersToolbarTools()
        {
            var result = new List<string>();

            // Password change needs exactly one selected row and, unlike the rest, does not depend
            // on admin mode.
            if (gatewayUsersControl.Grid.Selected.Rows.Count == 1)
            {
                result.Add(ToolbarToolKeyUsersChangePassword);
            }

            if (Utils.IsAdminMode)
            {
                result.Add(ToolbarToolKeyUsersAdd);
                result.Add(ToolbarToolKeyUsersImport);

                // Edit, Delete and Enable/Disable are considered only when at least one row is
                // selected.
                if (gatewayUsersControl.Grid.Selected.Rows.Count > 0)
                {
                    // Despite its name, this flag becomes true when any selected row's
                    // ColumnKeyUserID equals the gateway admin id. The cast fails if that cell
                    // does not hold a Guid.
                    var noProtectedUserSelected = false;
                    foreach (UltraGridRow selectedRow in gatewayUsersControl.Grid.Selected.Rows)
                    {
                        var selectedUserId = (Guid)selectedRow.GetCellValue(ColumnKeyUserID);
                        noProtectedUserSelected |= selectedUserId == CommonConstants.AdminUserIdMobileGateway;
                    }

                    // A selection that includes the protected admin user gets neither Edit nor
                    // Delete; Edit further requires a single row.
                    if (noProtectedUserSelected == false)
                    {
                        if (gatewayUsersControl.Grid.Selected.Rows.Count == 1)
                        {
                            result.Add(ToolbarToolKeyUsersEdit);
                        }
                        result.Add(ToolbarToolKeyUsersDelete);
                    }
                    // Enable/Disable are added for any non-empty selection, including one with the
                    // admin user.
                    SetEnableDisableButtonsState(gatewayUsersControl.Grid, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Adds Enable and/or Disable to toolsList from the ColumnKeyUsersEnabled values of the
        /// selected rows. Rows [true, true] give Checked, so only Disable is added. Rows [false]
        /// give Unchecked, so only Enable. Rows [true, false] give Indeterminate, so both are
        /// added.
        /// </summary>
        private void SetEnableDisableButtonsState(UltraGrid grid, List<string> toolsList)
        {
            // Indeterminate doubles as "nothing seen yet" and "mixed". An empty selection
            // therefore also ends as Indeterminate and adds both tools.
            CheckState userEnabled = CheckState.Indeterminate;
            foreach (UltraGridRow selectedRow in grid.Selected.Rows)
            {
                var checkState = ((bool)selectedRow.GetCellValue(ColumnKeyUsersEnabled)) ? CheckState.Checked : CheckState.Unchecked;
                if (userEnabled == CheckState.Indeterminate)
                {
                    userEnabled = checkState;
                }
                else if (userEnabled != checkState)
                {
                    userEnabled = CheckState.Indeterminate;
                    break;
                }
            }
            // The loop breaks on the first mismatch, so once the state is Indeterminate here it
            // means the selection is mixed, or that there were no rows.
            if (userEnabled == CheckState.Indeterminate)
            {
                toolsList.Add(ToolbarToolKeyUsersDisable);
                toolsList.Add(ToolbarToolKeyUsersEnable);
            }
            else if (userEnabled == CheckState.Checked)
            {
                toolsList.Add(ToolbarToolKeyUsersDisable);
            }
            else
            {
                toolsList.Add(ToolbarToolKeyUsersEnable);
            }

        }

        /// <summary>
        /// Details needs exactly one selected session and does not depend on admin mode. Terminate
        /// needs admin mode and one or more selected sessions.
        /// </summary>
        private IEnumerable<string> GetSessionTabToolbarTools()
        {
            var result = new List<string>();
            if (gatewaySessionsControl.Grid.Selected.Rows.Count == 1)
                result.Add(ToolbarToolKeySessionsDetails);

            if (Utils.IsAdminMode)
            {
                // Terminate accepts a multi-row selection, unlike Details.
                if (gatewaySessionsControl.Grid.Selected.Rows.Count > 0)
                    result.Add(ToolbarToolKeySessionsTerminate);
            }

            return result;
        }

        /// <summary>
        /// Edit is offered only in admin mode with exactly one setting row selected.
        /// </summary>
        private IEnumerable<string> GetSettingsTabToolbarTools()
        {
            var result = new List<string>();

            if (Utils.IsAdminMode && gatewaySettingsControl.Grid.Selected.Rows.Count == 1)
            {
                result.Add(ToolbarToolKeySettingsEdit);
            }

            return result;
        }

        /// <summary>
        /// When the condition fails, this returns null instead of an empty list.
        /// </summary>
        private IEnumerable<string> GetOTIProxySettingsTabToolbarTools()
        {
            var result = Utils.IsAdminMode && otiProxySettingsControl.Grid.Selected.Rows.Count == 1 ? new string[] { ToolbarToolKeySettingsEdit } : null;
            return result;
        }

        private IEnumerable<string> GetCentralServerSettingsTabToolbarTools()
        {
            var result = Utils.IsAdminMode && centralServerSettingsControl.Grid.Selected.Rows.Count == 1 ? new string[] { ToolbarToolKeySettingsEdit } : new string[0];
            return result;
        }

        /// <summary>
        /// Central Server Users tab tools. It follows the gateway version, with two changes. An AD
        /// user in the selection blocks ChangePassword and Edit. A protected central-server admin
        /// in the selection blocks Delete, ChangeLicense and ChangePermissions.
        /// </summary>
        private IEnumerable<string> GetCentralServerUsersTabToolbarTools()
        {
            var result = new List<string>();

            // Read once up front, because both the password check and the Edit check below depend
            // on it.
            bool isAdUserSelected = centralServerUsersControl.IsAdUserSelected;
            if (isAdUserSelected == false)
            {
                if (centralServerUsersControl.Grid.Selected.Rows.Count == 1)
                {
                    result.Add(ToolbarToolKeyUsersChangePassword);
                }
            }

            if (Utils.IsAdminMode)
            {
                result.Add(ToolbarToolKeyUsersAdd);
                result.Add(ToolbarToolKeyUsersImport);

                result.Add(ToolbarToolKeyUsersImportAD);
                result.Add(ToolbarToolKeyUsersADSyncManager);

                // Export depends on the grid having any rows at all, not on a selection.
                if (centralServerUsersControl.Grid.Rows.Count > 0)
                {
                    result.Add(ToolbarToolKeyUsersExport);
                }

                // Flag true means the central server admin id is among the selected rows, as in
                // the gateway version.
                if (centralServerUsersControl.Grid.Selected.Rows.Count > 0)
                {
                    var noProtectedUserSelected = false;
                    foreach (UltraGridRow selectedRow in centralServerUsersControl.Grid.Selected.Rows)
                    {
                        var selectedUserId = (Guid)selectedRow.GetCellValue(ColumnKeyUserID);
                        noProtectedUserSelected |= selectedUserId == CommonConstants.AdminUserIdCentralServer;
                    }

                    if (noProtectedUserSelected == false)
                    {
                        // Edit needs a single, non-AD row; Delete and the license and permission
                        // tools accept multi-row selections.
                        if (isAdUserSelected == false && centralServerUsersControl.Grid.Selected.Rows.Count == 1)
                        {
                            result.Add(ToolbarToolKeyUsersEdit);
                        }
                        result.Add(ToolbarToolKeyUsersDelete);
                        result.Add(ToolbarToolKeyUsersChangeLicense);
                        result.Add(ToolbarToolKeyUsersChangePermissions);
                    }

                    SetEnableDisableButtonsState(centralServerUsersControl.Grid, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Terminate needs admin mode and at least one selected session; this tab offers no Details
        /// tool. The OTI proxy sessions function below applies the same rule.
        /// </summary>
        private IEnumerable<string> GetCentralServerSessionsTabToolbarTools()
        {
            var result = new List<string>();

            if (Utils.IsAdminMode)
            {
                if (centralServerSessionsControl.Grid.Selected.Rows.Count > 0)
                    result.Add(ToolbarToolKeySessionsTerminate);
            }

            return result;
        }

        private IEnumerable<string> GetOTIProxySessionsTabToolbarTools()
        {
            var result = new List<string>();

            if (Utils.IsAdminMode)
            {
                if (otiProxySessionsControl.Grid.Selected.Rows.Count > 0)
                    result.Add(ToolbarToolKeySessionsTerminate);
            }

            return result;
        }

        /// <summary>
        /// Each unattended-endpoint tool is added when the control's matching CanExecute check
        /// passes, and only in admin mode.
        /// </summary>
        private IEnumerable<string> GetUnattendedTabToolbarTools()
        {
            var result = new List<string>();
            if (Utils.IsAdminMode)
            {
                if (unattendedEndpointsUserControl.CanExecuteApprove())
                {
                    result.Add(ToolbarToolKeyUnattendedApprove);
                }

                if (unattendedEndpointsUserControl.CanExecuteBlock())
                {
                    result.Add(ToolbarToolKeyUnattendedBlock);
                }
                if (unattendedEndpointsUserControl.CanExecuteDelete())
                {
                    result.Add(ToolbarToolKeyUnattendedDelete);
                }
            }

            return result;
        }

        /// <summary>
        /// Shared by the gateway and central server Users tabs; the first visible tab decides the
        /// target. If neither Users tab is visible, nothing happens.
        /// </summary>
        private void ToolbarToolKeyUsersDeleteClick()
        {
            // The gateway tab is checked first, so it wins if both tabs report Visible.
            if (ultraTabControlGatewayManagement.Tabs["Key_Users"].Visible)
                gatewayUsersControl.DeleteSelectedUsers();
            else if (ultraTabControlGatewayManagement.Tabs[TabKeyCentralServerUsers].Visible)
                centralServerUsersControl.DeleteSelectedCentralServerUsers();
        }

        private void ToolbarToolKeyUsersEnableDisableClick(bool enable)
        {
            if (ultraTabControlGatewayManagement.Tabs["Key_Users"].Visible)
                gatewayUsersControl.EnableSelectedUsers(enable);
            else if (ultraTabControlGatewayManagement.Tabs[TabKeyCentralServerUsers].Visible)
                centralServerUsersControl.EnableSelectedCentralServerUsers(enable);
        }

        /// <summary>
        /// Same visible-tab dispatch over three session tabs, checked in the order gateway, central
        /// server, OTI proxy.
        /// </summary>
        private void ToolbarToolKeySessionsTerminateClick()
        {
            if (ultraTabControlGatewayManagement.Tabs["Key_Sessions"].Visible)
                gatewaySessionsControl.TerminateSelectedSession();
            else if (ultraTabControlGatewayManagement.Tabs[TabKeyCentralServerSessions].Visible)
                centralServerSessionsControl.TerminateSelectedCentralServerSession();
            else if (ultraTabControlGatewayManagement.Tabs[TabKeyOTIProxySessions].Visible)
                otiProxySessionsControl.TerminateSelectedOTIProxySession();
        }

        private void ToolbarToolKeyUsersEditClick()
        {
            if (ultraTabControlGatewayManagement.Tabs["Key_Users"].Visible)
                gatewayUsersControl.EditSelectedUser();
            else if (ultraTabControlGatewayManagement.Tabs[TabKeyCentralServerUsers].Visible)
                centralServerUsersControl.EditSelectedCentralServerUser();
        }

        private void ToolbarToolKeyUsersAddClick()
        {
            if (ultraTabControlGatewayManagement.Tabs["Key_Users"].Visible)
                gatewayUsersControl.AddNewGatewayUser();
            else if (ultraTabControlGatewayManagement.Tabs[TabKeyCentralServerUsers].Visible)
                centralServerUsersControl.AddNewCentralServerUser();
        }

        private void ToolbarToolKeyUsersChangePasswordClick()
        {
            if (ultraTabControlGatewayManagement.Tabs["Key_Users"].Visible)
                gatewayUsersControl.ChangeSelectedUserPassword();
            else if (ultraTabControlGatewayManagement.Tabs[TabKeyCentralServerUsers].Visible)
                centralServerUsersControl.ChangeCentralServerUserPassword();
        }

        /// <summary>
        /// Gateway import goes to ImportUsers and central server import to ImportLicensedUsersCsv,
        /// both chosen by which Users tab is visible.
        /// </summary>
        private void ToolbarToolKeyUsersImportClick()
        {
            if (ultraTabControlGatewayManagement.Tabs["Key_Users"].Visible)
                ImportUsers();
            else if (ultraTabControlGatewayManagement.Tabs[TabKeyCentralServerUsers].Visible)
                ImportLicensedUsersCsv();
        }

        /// <summary>
        /// Single click handler for the whole toolbar, which looks up the clicked tool's key in
        /// toolbarToolsButtonOnClick.
        /// </summary>
        private void ultraMainToolbarsManager_ToolClick(object sender, ToolClickEventArgs e)
        {
            Action method;
            // Actions run synchronously on the UI thread; any exception they throw propagates out
            // of this event handler.
            if (toolbarToolsButtonOnClick.TryGetValue(e.Tool.Key, out method))
            {
                method();
            }
            else
            {
                // A key with no registered action raises ArgumentOutOfRangeException, with the key
                // formatted into a resource message.
                throw new ArgumentOutOfRangeException("tool key", string.Format(Resources.DWGUICODE_OK0_7, e.Tool.Key));
            }
        }

        /// <summary>
        /// Exports central server users to a CSV file chosen by the user. The header row is
        /// Name,Domain, followed by one escaped row per matched user. The work runs in a background
        /// task that shows a progress form and can be cancelled.
        /// </summary>
        private void ExportCentralServerLicensedUsers()
        {
            try
            {
                // Runs before the dialog opens; if it throws, the outer catch logs the error and
                // shows the exception dialog.
                RoleHelper.GetLicenseOrThrowException();

                var fileDialog = new SaveFileDialog
                {
                    Filter = Resources.DWGUICODE_OK0_32,
                    Title = Resources.DWGUICODE_OK0_33,
                    CheckPathExists = true,
                    OverwritePrompt = true
                };
                var dialogResult = fileDialog.ShowDialog();

                if (dialogResult == DialogResult.OK)
                {
                    bool cancel = false;

                    // The form's ControlBox is hidden while the export runs. It is restored on
                    // cancel, or by the finally block through Invoke.
                    ControlBox = false;
                    var progressForm = new ProgressForm();
                    // Cancel only sets the flag; the background loop reads it after each user, so
                    // writing stops at the next user boundary.
                    progressForm.OnCancelProgress += delegate
                    {
                        cancel = true;
                        ControlBox = true;
                    };
                    progressForm.Title = Resources.DWGUICODE_OK0_56;
                    progressForm.Show(this);

                    // Runs off the UI thread, so every access to the progress form, message boxes
                    // and ControlBox goes through Invoke. Exceptions here are handled by the inner
                    // catch, not the outer one.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Utils.CentralServerUser.EnsureCanRead();

                            // Users from the proxy are written only when their Username and Domain
                            // both match an entry in this grid list.
                            List<CentralServerLicensedUser> usersInGrid = centralServerUsersControl.GetSelectedGridCentralServerLicensedUsers();
                            var users = Utils.CentralServerUsersProxy.GetCentralServerLicensedUsers();

                            // Number of header columns, 2 here, used to check the first row of an
                            // existing file.
                            var sizeOfReadRow = new List<string>
                                    {
                                        CommonConstants.CsvUserColumnName,
                                        CommonConstants.CsvUserColumnDomain,
                                    }.ToArray().Length;

                            // An existing non-empty file is overwritten only if its first row is
                            // exactly the two header names, for example Name,Domain from an
                            // earlier export. Any other first row throws, and the inner catch
                            // shows the error.
                            if (File.Exists(fileDialog.FileName))
                            {
                                using (TextFieldParser parser = new TextFieldParser(fileDialog.FileName))
                                {
                                    parser.TextFieldType = FieldType.Delimited;
                                    parser.SetDelimiters(",");
                                    parser.HasFieldsEnclosedInQuotes = true;

                                    // An existing but empty file skips the header check and is
                                    // overwritten.
                                    if (false == parser.EndOfData)
                                    {
                                        String[] readRow = parser.ReadFields();
                                        if (readRow.Length != sizeOfReadRow)
                                            throw new Exception("File is not in a valid format");

                                        if (!(readRow[0].Equals(CommonConstants.CsvUserColumnName) &&
                                            readRow[1].Equals(CommonConstants.CsvUserColumnDomain)))
                                            throw new Exception("File is not in a valid format");
                                    }
                                }
                            }

                            // StreamWriter truncates the file, so its earlier contents are
                            // replaced, not appended to.
                            using (var stream = new StreamWriter(fileDialog.FileName))
                            {
                                stream.WriteLine("{0},{1}", CommonConstants.CsvUserColumnName, CommonConstants.CsvUserColumnDomain);

                                foreach (CentralServerLicensedUser user in users)
                                {
                                    // Matching is exact, case-sensitive string equality on both
                                    // Username and Domain.
                                    var isInList = usersInGrid.Any(userInGrid =>
                                        user.Username == userInGrid.Username &&
                                        user.Domain == userInGrid.Domain);
                                    if (isInList == true)
                                    {
                                        stream.WriteLine("{0},{1}", CSVHelper.EscapeStringForCsv(user.Username), CSVHelper.EscapeStringForCsv(user.Domain));
                                    }

                                    // After a cancel the file keeps the rows already written, and
                                    // the using block still closes it.
                                    if (cancel == true)
                                    {
                                        break;
                                    }
                                }
                            }

                            // The progress form is closed on success and after a cancel alike.
                            Invoke(new MethodInvoker(() =>
                            {
                                progressForm.Close();
                            }));

                            // The success message is skipped after a cancel.
                            if (cancel == false)
                            {
                                Invoke(new MethodInvoker(() => Utils.MessageBoxShow(this, Resources.DWGUICODE_OK0_34, Resources.DWGUICODE_OK0_30, MessageBoxButtons.OK, MessageBoxIcon.Information)));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors during the export are logged, and the message is shown on the
                            // UI thread after the progress form closes.
                            _log.Error("Exception occured during exporting users from the Central Server into CSV file.", ex);
                            Invoke(new MethodInvoker(() =>
                            {
                                progressForm.Close();
                                Utils.MessageBoxShow(
                                    this,
                                    string.Format(
                                        System.Globalization.CultureInfo.CurrentCulture,
                                        Resources.DWGUICODE_OK0_35,
                                        ex.Message
                                        ),
                                    Resources.DWGUICODE_OK0_30,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                            }));
                        }
                        finally
                        {
                            // Runs after success, cancel or failure, so the ControlBox comes back
                            // even when the export fails.
                            Invoke(new MethodInvoker(() =>
                            {
                                ControlBox = true;
                            }));
                        }
                    }, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during exporting users from the Central Server into CSV file.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }
    }
}
