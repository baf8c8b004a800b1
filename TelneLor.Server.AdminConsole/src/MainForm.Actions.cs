/*
 * Partial part of the main admin form that carries out user actions: license checks, the user
 * import and Active Directory dialogs, endpoint and settings commands, banner handling and window
 * layout persistence. The import actions follow one pattern: open a modal dialog, and only on OK
 * refresh the affected users grid, select the new rows and update the toolbar for that tab.
 * Failures inside a dialog are caught and shown through AppExceptionHandler with the Continue
 * action, so the form stays usable. The license helpers decide which license type a CSV import
 * gets, and the banner code keeps the auto-approve panel in step with a stored setting and the
 * pending endpoint count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using Csla;
using TelneLor.Server.AdminConsole.RoleCentralServer;
using TelneLor.Server.AdminConsole.RoleMobileGateway;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using StrategyCommonConstants = TelneLor.Server.Common.CommonConstants;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.LDAP;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;
using UserLicenseType = TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.UserLicenseType;
using MobileGatewayLicensedUser = TelneLor.Server.RoleMobileGateway.BusinessObjects.LicensedUser;
using ExceptionHandler = TelneLor.Server.Common.ExceptionHandler;
using TelneLor.Server.AdminConsole.Extensions;
using TelneLor.Server.AdminConsole.NotificationBanners;
using Brushes = System.Drawing.Brushes;
using TelneLor.Server.AdminConsole.RoleOtiProxy;
using TelneLor.Server.Strings;
using System.Security.Principal;
using Infragistics.Win.UltraWinEditors;
using System.Diagnostics;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.Interfaces;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole
{
	/// <summary>
    /// Root Windows form of the application.
    /// </summary>
    public partial class MainForm : Form
    {
        #region Public Methods

        /// <summary>
        /// Returns Undefined if CheckCentralServerLicensesViolation reports a violation.
        /// Otherwise, if there are no available Licensed User licenses, then Guest License is returned, otherwise Licensed User
        /// </summary>
        public UserLicenseType CheckAndGetLiceseOrThrow()
        {
            // This call is not wrapped in a try block, so a missing or unreadable license
            // propagates to the caller; ImportLicensedUsersCsv calls this outside its own try.
            var lic = RoleHelper.GetLicenseOrThrowException();
            var disabled = RoleHelper.CheckCentralServerLicensesViolation(lic);
            // A license violation short-circuits to None, which ImportLicensedUsersCsv treats as a
            // signal to abort the import.
            if (disabled) return UserLicenseType.None;

            var licensedUsersAvailableLicenses = lic.GetAvailableLicensesCount(UserLicenseType.DRS);
            // DRS is preferred whenever at least one DRS seat is free; only a count of exactly
            // zero falls back to MRC. For example, 3 free DRS seats gives DRS, and 0 gives MRC.
            if (licensedUsersAvailableLicenses == 0) return UserLicenseType.MRC;
            
            return UserLicenseType.DRS;
        }

        /// <summary>
        /// Returns list of available licenses. If request cannot be processed returns empty list (does not fail). LicenseOrThrowException() still can fail
        /// </summary>
        public IEnumerable<UserLicenseType> CheckAndGetAvailableLicesesOrThrow()
        {
            // The list starts empty and is returned as is on a license violation, so callers get
            // an empty sequence rather than an exception for that case.
            var result = new List<UserLicenseType>();
            var lic = RoleHelper.GetLicenseOrThrowException();
            var disabled = RoleHelper.CheckCentralServerLicensesViolation(lic);
            if (disabled) return result;

            var licensedUsersAvailableLicenses = lic.GetAvailableLicensesCount(UserLicenseType.DRS);
            var guestUsersAvailableLicenses = lic.GetAvailableLicensesCount(UserLicenseType.MRC);

            // The order of adds is fixed as DRS then MRC; for example, 0 free DRS and 5 free MRC
            // seats yields just [MRC], and 2 and 0 yields just [DRS].
            if (licensedUsersAvailableLicenses > 0)
                result.Add(UserLicenseType.DRS);

            if (guestUsersAvailableLicenses > 0)
                result.Add(UserLicenseType.MRC);
            
            return result;
        }

        /// <summary>
        /// Shows "Active Directory Import/Sync Wizard" dialog to select user accounts from Active Directory. 
        /// </summary>
        private void ImportADCentralServerLicensedUsers()
        {
            _log.DebugFormat("RoleCentralServer: Showing 'AD Import/Sync Wizard' dialog.");

            try
            {
                // The wizard runs in its import-or-sync-new mode; the grid is refreshed only after
                // it closes.
                var adWizard = new ADImportSyncWizard(ADImportSyncWizard.WizardStrategy.ImportOrSyncNew);
                var result = adWizard.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // The grid is reloaded only when at least one user was imported, but the
                    // toolbar state is refreshed on every OK result.
                    if (adWizard.ImportedUsers > 0)
                    {
                        //there were imports
                        centralServerUsersControl.RefreshTabCentralServerUsers();
                    }

                    UpdateToolbarIconsState(TabKeyCentralServerUsers);
                }

            }
            catch (Exception ex)
            {
                _log.Error($"Error occured during refreshing view after new users importing from Active Directory.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
            
        }

        /// <summary>
        /// Shows "Active Directory Sync Manager" dialog to Syncronize Users from Active Directory. 
        /// </summary>
        private void AdSyncManagerCentralServerLicensedUsers()
        {
            _log.DebugFormat("RoleCentralServer: Showing 'Active Directory Synchronization Manager' dialog.");

            try
            {
                // The sync manager's dialog result is ignored, so the central server users grid is
                // reloaded whenever the dialog closes without throwing.
                AdSyncManagerForm adSyncManagerForm = new AdSyncManagerForm();
                adSyncManagerForm.ShowDialog();
                centralServerUsersControl.RefreshTabCentralServerUsers();
            }
            catch (Exception ex)
            {
                _log.Error($"Error occured during AD Sync Manager.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// Shows "Import users" dialog to import licensed users to the Mobile Gateway
        /// </summary>
        private void ImportUsers()
        {
            try
            {
                var dlg = new ImportUsersForm();
                var dlgResult = dlg.ShowDialog();

                if (dlgResult == DialogResult.OK)
                {
                    // Collects the IDs of saved users so the matching rows can be selected once
                    // the grid has been reloaded.
                    var addedUsersIds = new List<object>();
                    var parsedUsers = dlg.ParsedUsers;
                    _log.InfoFormat("Importing {0} users.", parsedUsers.Count);

                    int importedUsers = 0;
                    foreach (var user in parsedUsers)
                    {
                        // The license is rechecked before each user, so the import stops once the
                        // Mobile Gateway limit is reached; users saved before that point stay
                        // saved.
                        var abort = MobileGatewayRoleHelper.CheckMobileGatewayLicenseViolation(null, true);
                        if (abort) break;

                        _log.InfoFormat("Importing user [{0}], full name [{1}], description [{2}].", user.LoginName, user.FullName, user.Description);

                        // A login name that already exists is skipped and not counted, so
                        // duplicates in the file or the database never produce a second user.
                        var loginTaken = MobileGatewayLicensedUser.IsLoginNameTaken(user.LoginName);
                        if (loginTaken)
                        {
                            _log.Warn("A user with given login name already exists in the database, skipping.");
                            continue;
                        }

                        var newUser = MobileGatewayLicensedUser.NewLicensedUser(user.LoginName, user.FullName, user.Password, user.Description);
                        _log.InfoFormat("Adding new user [{0}] with ID [{1}] to the database.", newUser.LoginName, newUser.UserId);
                        // Each user is saved on its own; if a save throws, earlier users remain in
                        // the database and the catch below shows the error instead of the summary
                        // message.
                        newUser.Save();
                        importedUsers++;
                        addedUsersIds.Add(newUser.UserId);
                    }

                    // The summary compares saved users with parsed ones, e.g. 10 parsed with 3
                    // taken login names reports 7 out of 10.
                    if (importedUsers > 0)
                    {
                        _log.InfoFormat("Successfully imported {0} out of {1} user(s).", importedUsers, parsedUsers.Count);
                        var strResult = string.Format(Resources.DWGUICODE_OK0_58, importedUsers, parsedUsers.Count);
                        MessageBox.Show(strResult, Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        // The grid must be refreshed before selection, otherwise the new rows
                        // would not yet exist to be selected by user ID.
                        gatewayUsersControl.RefreshTabUsers();
                        gatewayUsersControl.Grid.SelectGridRowsWithValues(ColumnKeyUserID, addedUsersIds, "Key_Users");
                        UpdateToolbarIconsState("Key_Users");
                    }
                    else
                    {
                        // This branch also covers an import aborted by the license check before
                        // the first user was saved.
                        _log.Info("No user imported. The login names may already exist.");
                        MessageBox.Show(Resources.DWGUICODE_OK0_59, Resources.DWGUICODE_OK0_10,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// Shows "Import user from CSV" dialog to import licensed users to Central Server
        /// </summary>
        private void ImportLicensedUsersCsv()
        {
            _log.DebugFormat("RoleCentralServer: Showing 'Import user from CSV' dialog.");

            // Runs before the try block, so an exception from the license lookup is not shown by
            // this method's handler.
            var licenseType = CheckAndGetLiceseOrThrow();

            _log.DebugFormat("RoleCentralServer: User will be imported with {0} licence type.", licenseType);
            // None means a license violation was reported, so no import dialog is opened.
            if (licenseType == UserLicenseType.None) return;
            
            try
            {
                // The chosen license type and the form's cancellation token are handed to the
                // import form, which does the saving itself.
                var form = new ImportLicensedUsersForm(licenseType, cancellationToken);

                var result = form.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // The imported IDs are copied as objects to match what
                    // SelectGridRowsWithValues takes; with an empty list the reload is skipped but
                    // selection and toolbar update still run.
                    var addedUsersIds = new List<object>(form.ImportedUsers.Cast<object>());
                    if (addedUsersIds.Count > 0)
                        centralServerUsersControl.RefreshTabCentralServerUsers();

                    centralServerUsersControl.Grid.SelectGridRowsWithValues(ColumnKeyUserID, addedUsersIds, TabKeyCentralServerUsers);
                    UpdateToolbarIconsState(TabKeyCentralServerUsers);
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Error occured during refreshing view after new users importing.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// Endpoint actions are delegated to the unattended endpoints control, which works on its
        /// own selection.
        /// </summary>
        private void ApproveEndpoint()
        {
            unattendedEndpointsUserControl.ApproveEndpoints();
        }

        private void BlockEndpoint()
        {
            unattendedEndpointsUserControl.BlockEndpoints();
        }

        private void DeleteEndpoints()
        {
            unattendedEndpointsUserControl.DeleteEndpoints();
        }

        private UltraGrid GetDisplayedUltraGrid()
        {
            // Resolves the grid of whichever tab is currently active in the management tab
            // control.
            var uGrid = GetUltraGrid(ultraTabControlGatewayManagement.ActiveTab.Key);
            return uGrid;
        }

        private UltraGrid GetUltraGrid(string tabKey)
        {
            UltraGrid uGrid = null;

			var tab = ultraTabControlGatewayManagement.Tabs[tabKey];
			// The grid is expected to be the first control on the tab page; if that control is not
			// an UltraGrid, the cast and the method return null.
			uGrid = tab.TabPage.Controls[0] as UltraGrid;

            return uGrid;
        }

        private void EditSelectedSetting()
        {
            // Checks run in a fixed order and only the first visible settings tab is edited:
            // Mobile Gateway, then Central Server, then OTI Proxy.
            if (ultraTabControlGatewayManagement.Tabs["Key_Settings"].Visible)
            {
                gatewaySettingsControl.EditSelectedSetting();
            }
            else if (ultraTabControlGatewayManagement.Tabs[TabKeyCentralServerSettings].Visible)
            {
                centralServerSettingsControl.EditSelectedSetting();
            }
            else if (ultraTabControlGatewayManagement.Tabs[TabKeyOTIProxySettings].Visible)
            {
                otiProxySettingsControl.EditSelectedSetting();
            }
        }

        private void ShowLicenseForm()
        {
            // Any exception from either license fetch is shown in a dialog, after which execution
            // continues and the license form still opens.
            try
            {
                //the result of the checks is irrelevant here 
                MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();
                RoleHelper.GetLicenseOrThrowException();
            }
            catch (Exception ex)
            {
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
            var form = new LicenseForm();
            form.ShowDialog();
        }

        private void ShowAboutBox()
        {
            // Same pattern as ShowLicenseForm: license errors are reported first, then the about
            // box is shown regardless.
            try
            {
                //the result of the checks is irrelevant here 
                MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();
                RoleHelper.GetLicenseOrThrowException();
            }
            catch (Exception ex)
            {
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }

            var form = new AboutBoxForm();
            form.ShowDialog();
        }

        private void tilePanelCentralServerSummary_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F5:
                    // F5 refreshes only when the shared toolbar refresh tool is enabled, so the
                    // key follows the same rule as the toolbar button.
                    if (ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled)
                        RefreshTabContent(TabKeyCentralServerSummary);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Shows message box
        /// </summary>
        private void ShowMessageBox(string messageText, MessageBoxIcon messageIcon, Action messageHandler = null)
        {
            // The optional handler runs synchronously before the message box appears, not after
            // the user closes it.
            if (messageHandler != null) messageHandler();

            MessageBox.Show(messageText, Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, messageIcon);
        }

        /// <summary>
        /// Shows an error dialog with given message and OK button
        /// </summary>
        private void ShowErrorDialog(string message)
        {
            ShowMessageBox(message, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows a warning dialog with given message and OK button
        /// </summary>
        private void ShowWarningDialog(string message)
        {
            ShowMessageBox(message, MessageBoxIcon.Warning);
        }

        private void bannersTableLayoutPanel_ControlRemoved(object sender, ControlEventArgs e)
        {
            // When a banner is removed, a waiting banner is popped from activeBanners and placed
            // in the freed row; the Count check keeps Pop from running on an empty collection.
            if (activeBanners.Count > 0)
            {
                var bannersTableLayoutPanel = (TableLayoutPanel)sender;
                // The row is read from the removed control so the replacement takes exactly that
                // position in the layout.
                var hiddenBannerRowIndex = bannersTableLayoutPanel.GetRow(e.Control);
                bannersTableLayoutPanel.Controls.Add(activeBanners.Pop(), 0, hiddenBannerRowIndex);
            }
        }

        #endregion Private Methods

        #region UltraWinToolbars code

        private void UpdateStatusBar(string loginName)
        {
            ultraStatusBar.Panels[StatusBarKey_User].Text = loginName;
            // The permission panel text depends only on Utils.IsAdminMode, independent of the
            // login name passed in.
            ultraStatusBar.Panels[StatusBarKey_Permission].Text = Utils.IsAdminMode
                ? Resources.DWGUICODE_OK0_11
                : Resources.DWGUICODE_OK0_12;
        }

        /// <summary>
        /// Refresh the No Licenses View tab with the control matching the selected tree node:
        /// the Mobile Gateway view or the Central Server view.
        /// </summary>
        private void RefreshNoLicenseView(string selectedTab)
        {
            // A new view control is added for each call; selectedTab keys other than the two
            // handled cases add nothing.
            var tab = ultraTabControlGatewayManagement.Tabs[TabKeyNoLicensesView];

            switch (selectedTab)
            {
                case TreeNodeKeyNoLicensesViewMoblileGateway:
                    tab.AddChildControl(new RoleMobileGateway.NoLicenseViewUserControl());
                    break;
                case TreeNodeKeyNoLicensesViewCentralServer:
                    tab.AddChildControl(new RoleCentralServer.NoLicenseViewUserControl());
                    break;
            }
            return;
        }

        private void LoadUserSettings()
        {
            // Restores the saved size, maximized state and both splitter distances written by
            // SaveUserSettings.
            if (Settings.Default.MainFormWindowSize != null)
                Size = Settings.Default.MainFormWindowSize;
            if (Settings.Default.MainFormMaximized)
                WindowState = FormWindowState.Maximized;
            if (Settings.Default.MainFormPanelSplitterDistance != null)
                splitContainerMain.SplitterDistance = Settings.Default.MainFormPanelSplitterDistance;
            if (Settings.Default.GlobalHostListPanelSplitterDistance != null)
                globalHostListControl.SplitContainerSplitterDistance = Settings.Default.GlobalHostListPanelSplitterDistance;
        }

        private void SaveUserSettings()
        {
            // The size is stored only in the Normal state, so maximized or minimized bounds never
            // overwrite the restored window size.
            if (WindowState == FormWindowState.Normal)
            {
                Settings.Default.MainFormWindowSize = this.Size;
            }
            // The maximized flag is saved separately so LoadUserSettings can reapply it after
            // setting the normal size.
            Settings.Default.MainFormMaximized = WindowState == FormWindowState.Maximized;
            Settings.Default.MainFormPanelSplitterDistance = splitContainerMain.SplitterDistance;
            Settings.Default.GlobalHostListPanelSplitterDistance = globalHostListControl.SplitContainerSplitterDistance;
            // Without Save the values above would remain in memory only and be lost when the
            // application exits.
            Settings.Default.Save();
        }

        public void RefreshAutoApproveBanner()
        {
            _log.Debug("Calling RefreshAutoApproveBanner()");
            // With no banner instance nothing changes, but the panel is still refreshed below.
            if (autoApproveBanner != null)
            {
                var autoApproveSetting =
                    Setting.GetSetting(StrategyCommonConstants.CentralServer_RemoteAgentAutoApproval);

                // The setting value is compared with bool.TrueString using ordinal string
                // equality, so only the exact text True turns the auto-approval banner on.
                if (autoApproveSetting.Value == bool.TrueString)
                {
                    _log.Debug("There is autoapproval on. Show banner.");
                    autoApproveBanner.InformationText = Resources.DWGUICODE_YS0_9;
                    autoApproveBanner.NavigateToText = Resources.DWGUICODE_YS0_10;
                    autoApproveBanner.OnNavigateToClicked = NavigateToAutoApproveSettings;
                    // The Count check prevents adding the banner a second time when it is already
                    // shown; the panel holds only this banner.
                    if (autoApproveBannerTableLayoutPanel.Controls.Count == 0)
                    {
                        _log.Debug("Adding auto-approve banner.");
                        autoApproveBannerTableLayoutPanel.Controls.Add(autoApproveBanner, 0, 0);
                    }
                    
                }
                else if (unattendedEndpointsUserControl.CountOfPendingAgents != 0)
                {
                    _log.Debug("There are pending hosts. Show banner.");
                    // More than one pending agent uses the formatted text with the count, e.g. 4
                    // gives the plural message with 4; exactly one uses the singular text.
                    autoApproveBanner.InformationText = unattendedEndpointsUserControl.CountOfPendingAgents > 1 
                        ? string.Format(Resources.DWGUICODE_YS0_11, unattendedEndpointsUserControl.CountOfPendingAgents) 
                        : Resources.DWGUICODE_YS0_12;
                    autoApproveBanner.NavigateToText = Resources.DWGUICODE_YS0_13;
                    // The navigate link is rewired on each refresh so it matches the message
                    // currently shown.
                    autoApproveBanner.OnNavigateToClicked = NavigateToUnattendedEndpointsTab;
                    if (autoApproveBannerTableLayoutPanel.Controls.Count == 0)
                    {
                        _log.Debug("Adding auto-approve banner.");
                        autoApproveBannerTableLayoutPanel.Controls.Add(autoApproveBanner, 0, 0);
                    }
                }
                else
                {
                    _log.Debug("Removing auto-approve banner.");
                    // Neither condition holds, so the banner is taken out of the panel; a later
                    // refresh can add it back.
                    autoApproveBannerTableLayoutPanel.Controls.Clear();
                }
            }
            autoApproveBannerTableLayoutPanel.Refresh();
        }

        public void NavigateToAutoApproveSettings()
        {
            // The settings node must be selected first so the settings control is showing when the
            // auto-approval setting is opened for editing.
            navigationTreeViewControl.SelectNode(TabKeyCentralServerSettings);
            centralServerSettingsControl.EditSelectedSetting(StrategyCommonConstants.CentralServer_RemoteAgentAutoApproval);
        }

        public void NavigateToUnattendedEndpointsTab()
        {
            navigationTreeViewControl.SelectNode(TabKeyUnattendedEndpoints);
        }

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer components container only on an explicit dispose, not during
			// finalization, then lets the base form release its own resources.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion UltraWinToolbars code
	}
}
