/*
 * Keeps the console window in step with server state. A timer callback reloads the signed-in user
 * and closes the application once that user is gone or has changed. License banners and the
 * directory-sync banner are rebuilt from role licenses and sync sources. Tab refresh, focus and
 * toolbar state are switched on string tab keys. The banner code shares the activeBanners stack,
 * activeAdBanner and two table layout panels: parameters are gathered, turned into bar controls,
 * filtered to the visible ones, pushed onto the stack, then popped onto the panel.
 * RefreshTabContent dispatches to a tab's control and then recalculates the toolbar from per-tab
 * strategy dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.Windows.Forms;

using Csla;
using Microsoft.VisualBasic;
using Infragistics.Shared;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;




using TelneLor.Server.BusinessObjects;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Extensions;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.AdminConsole.RoleCentralServer;

using TelneLor.Server.AdminConsole.RoleMobileGateway;
using TelneLor.Server.AdminConsole.NotificationBanners;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using PortForwarding = TelneLor.Server.Common.PortForwarding;

namespace TelneLor.Server.AdminConsole
{
    public partial class MainForm : Form
    {
        #region Methods (7) 

        /// <summary>
        /// Timer callback that checks the signed-in account again. It works off the UI thread, so
        /// the message box and exit are run through Invoke.
        /// </summary>
        private void TimerRefreshAuthenticatedUserTick(object state)
        {
            try
            {
                bool loggedOffUser = false;
                ILicensedUser user = null;

                // The cast throws if the current identity is not a ServerIdentity; the outer catch
                // then only logs it, and nobody is logged off.
                var identity = (ServerIdentity)Csla.ApplicationContext.User.Identity;

                // IdentityType picks which role's user store is asked for the account with the
                // identity's UserId.
                if (identity.IdentityType == typeof(TelneLor.Server.RoleCentralServer.BusinessObjects.Identity))
                {
                    user = TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.GetLicensedUser(identity.UserId, string.Empty);
                }
                else if (identity.IdentityType == typeof(TelneLor.Server.RoleMobileGateway.BusinessObjects.Identity))
                {
                    user = TelneLor.Server.RoleMobileGateway.BusinessObjects.LicensedUser.GetLicensedUser(identity.UserId, string.Empty);
                }
                else
                {
                    // An identity type that belongs to neither role is treated like a removed
                    // account.
                    _log.ErrorFormat("Periodical licensed user check. Invalid identity type found: {0}. Terminating Administration Console.", identity.GetType().FullName);
                    loggedOffUser = true;
                }

                if (!loggedOffUser)
                {
                    // A null result means no account exists any more for this UserId.
                    if (user == null)
                    {
                        _log.Info("Periodical licensed user check. User has been deleted. Terminating Administration Console.");

                        loggedOffUser = true;
                    }
                    else
                    {
                        // Each comparison ORs into the flag, so any single difference logs the
                        // user off. For example, a password reset after login leaves
                        // LastPasswordChange unequal to PasswordLastModifiedUtc, and the flag
                        // becomes true even though name, admin flag and enabled state still match.
                        loggedOffUser |= !identity.LoginName.Equals(user.LoginName);
                        loggedOffUser |= !identity.LastPasswordChange.Equals(user.PasswordLastModifiedUtc);
                        loggedOffUser |= !identity.IsAdministrator.Equals(user.Admin);
                        loggedOffUser |= !user.UserEnabled;

                        if (loggedOffUser)
                        {
                            _log.Info("Periodical licensed user check. User has been changed. Terminating Administration Console.");
                        }
                    }
                }

                if (loggedOffUser)
                {
                    // Both due time and period are set to -1 (infinite), so no further tick runs
                    // while the modal message is open.
                    _refreshAuthenticatedUserTimer.Change(-1, -1);

                    // Invoke waits until the UI thread has shown the message and called
                    // Application.Exit.
                    Invoke(new Action(() =>
                    {
                        MessageBox.Show(Resources.DWGUICODE_LK0_24, Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Application.Exit();
                    }));
                }
            }
            catch (Exception ex)
            {
                // A failed check is only logged and does not close the console.
                _log.Error("Exception occured during periodical licensed user check..", ex);
            }
        }

        /// <summary>
        /// Rebuilds the license banners from nothing on every call, so earlier banners never pile
        /// up.
        /// </summary>
        private void RefreshLicenseNotificationBanners()
        {
            _log.InfoFormat("Refreshing notification banners.");

            try
            {
                // Stack and panel are emptied first; otherwise a second refresh would add rows
                // next to the old ones.
                activeBanners.Clear();
                bannersTableLayoutPanel.Controls.Clear();

                var bannerParameters = GetParametersForBanners();

                // Evaluation bars come before maintenance bars, and only bars whose Visible is
                // true are kept. Pushing them reverses that order. For example, with E1, E2 and M1
                // visible, M1 ends on top and is shown in row 0, then E2, then E1.
                var visibleBanners = GetEvaluationBars(bannerParameters).Union(GetMaintenanceBars(bannerParameters)).Where(b => b.Visible).ToList();
                foreach (var visibleBanner in visibleBanners)
                {
                    activeBanners.Push(visibleBanner);
                }

                // At most three of the pushed banners are placed; the rest stay on the stack until
                // the next refresh clears it.
                ShowBannersOnTableLayoutPannel();
            }
            catch (Exception ex)
            {
                // After an error both stack and panel are cleared, so a half-built set of banners
                // is never shown.
                _log.ErrorFormat("Error refreshing license notification banners. Exception: {0}", ex.Message);
                activeBanners.Clear();
                bannersTableLayoutPanel.Controls.Clear();
            }
        }

        /// <summary>
        /// The sync banner is created once and later refreshed in place, which keeps the same
        /// control on the panel.
        /// </summary>
        private void RefreshAdNotificationBanners()
        {
            _log.Debug("Refreshing AD notification banner.");

            try
            {
                // Null when no sync source has failed; the value is passed on unchanged to
                // creation or refresh.
                var barParams = GetParametersForAdBanner();

                if (activeAdBanner == null)
                {
                    _log.Debug("Active AD banner hasn't been created yet. Creating new one.");
                    activeAdBanner = GetAdSyncBar(barParams);
                }
                else
                {
                    _log.Debug("We already have active AD banner created. Refreshing data on it.");
                    activeAdBanner.RefreshBanner(barParams);
                }
                
                ShowAdBannersOnTableLayoutPannel();
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error refreshing AD sync notification banners. Exception: {0}", ex.Message);

                // Dropping the control and clearing the panel makes the next successful call build
                // a new banner.
                adBannersTableLayoutPanel.Controls.Clear();
                activeAdBanner = null;
            }
        }


        /// <summary>
        /// Gathers banner input per license: one entry for the mobile gateway role when it exists
        /// and is enabled, and two (DRS, then MRC) for the central server role. The list holds zero
        /// to three entries.
        /// </summary>
        public IEnumerable<BannerParameters> GetParametersForBanners()
        {
            var result = new List<BannerParameters>();

            int mobileGatewayLicensedUsersCount = 0;
            int centralServerDrsLicensedUsersCount = 0;
            int centralServerMrcLicensedUsersCount = 0;

            var mobileGatewayRole = TelneLor.Server.RoleMobileGateway.BusinessObjects.Role.GetRole();
            // A missing or disabled role adds no entry at all.
            if (mobileGatewayRole != null && mobileGatewayRole.Enabled)
            {
                var mobileGatewayLicense = TelneLor.Server.RoleMobileGateway.BusinessObjects.License.GetLicense();

                // The enabled-user count is queried only when license information exists;
                // otherwise the entry is still added, with a count of 0 and null license
                // information.
                if (mobileGatewayLicense.LicenseInformation != null)
                {
                    mobileGatewayLicensedUsersCount = TelneLor.Server.RoleMobileGateway.BusinessObjects.LicensedUser.GetUsersCount(TelneLor.Server.RoleMobileGateway.BusinessObjects.LicensedUser.CountRestriction.EnabledUsers);
                }

                result.Add(BannerParameters.GetBarParams(mobileGatewayLicense.LicenseInformation, Resources.DWGUICODE_OK0_118, "DMG", Resources.DWGUICODE_AS0_50, mobileGatewayLicensedUsersCount));
            }


            var centralServerRole = TelneLor.Server.RoleCentralServer.BusinessObjects.Role.GetRole();
            if (centralServerRole != null && centralServerRole.Enabled)
            {
                var centralServerLicense = TelneLor.Server.RoleCentralServer.BusinessObjects.License.GetLicense();

                // If either central-server license is present, both per-type counts are fetched.
                if (centralServerLicense.LicenseInformationDRS != null || centralServerLicense.LicenseInformationMRC != null)
                {
                    centralServerDrsLicensedUsersCount = TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.GetUsersCount(TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.CountRestriction.EnabledOnly,
                                                                                                                      TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.UserLicenseType.DRS);

                    centralServerMrcLicensedUsersCount = TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.GetUsersCount(TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.CountRestriction.EnabledOnly,
                                                                                                                      TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.UserLicenseType.MRC);
                }

                var centralServerDrLicenseParams = BannerParameters.GetBarParams(centralServerLicense.LicenseInformationDRS, Resources.DWGUICODE_AS0_13, "DRSC", Resources.DWGUICODE_AS0_52, centralServerDrsLicensedUsersCount);
                var centralServerMrcLicenseParams = BannerParameters.GetBarParams(centralServerLicense.LicenseInformationMRC, Resources.DWGUICODE_AS0_14, "DMRCC", Resources.DWGUICODE_AS0_54, centralServerMrcLicensedUsersCount);

                //If DRS license is in eval and there are no enabled users and MRC license isn't is eval we force DRS evaluation bar to be hidden
                if (centralServerDrLicenseParams.LicenseInformation != null &&
                    centralServerDrLicenseParams.LicenseInformation.IsEvaluation &&
                    centralServerMrcLicenseParams.LicenseInformation != null &&
                    !centralServerMrcLicenseParams.LicenseInformation.IsEvaluation &&
                    centralServerDrLicenseParams.EnabledUserCount == 0)
                {
                    // For example, DRS in evaluation with 0 enabled DRS users and MRC fully
                    // licensed hides the DRS bar; one enabled DRS user keeps it.
                    centralServerDrLicenseParams.ForceBannerHidden = true;
                }
                // Entries are added in a fixed order: gateway, DRS, MRC. Banner order on screen
                // follows from it.
                result.Add(centralServerDrLicenseParams);

                //If MRC license is in eval and there are no enabled users and DRS license isn't is eval we force MRC evaluation bar to be hidden
                if (centralServerMrcLicenseParams.LicenseInformation != null &&
                    centralServerMrcLicenseParams.LicenseInformation.IsEvaluation &&
                    centralServerDrLicenseParams.LicenseInformation != null &&
                    !centralServerDrLicenseParams.LicenseInformation.IsEvaluation &&
                    centralServerMrcLicenseParams.EnabledUserCount == 0)
                {
                    // Each rule requires the other license not to be in evaluation, so the two
                    // rules can never both hide a bar in the same call.
                    centralServerMrcLicenseParams.ForceBannerHidden = true;
                }
                result.Add(centralServerMrcLicenseParams);
            }

            return result;
        }

        /// <summary>
        /// Caps the number of panel rows at three.
        /// </summary>
        private void ShowBannersOnTableLayoutPannel()
        {
            // With five banners on the stack, bannerCount is 3 and two banners stay unplaced.
            int bannerCount = Math.Min(activeBanners.Count, 3);
            for (int i = 0; i < bannerCount; )
            {
                // Pop returns the most recently pushed banner, so rows fill from the top of the
                // stack downwards; i++ inside Add gives rows 0, 1 and 2.
                var banner = activeBanners.Pop();
                bannersTableLayoutPanel.Controls.Add(banner, 0, i++);
            }
        }

        /// <summary>
        /// Maintenance bars are made only in admin mode; otherwise just evaluation bars reach the
        /// panel.
        /// </summary>
        private IEnumerable<UserControl> GetMaintenanceBars(IEnumerable<BannerParameters> barParameters)
        {
            //Maintenance messeges are shown only in admin mode
            if (!Utils.IsAdminMode)
            {
                return Enumerable.Empty<UserControl>();
            }

            // Select is lazy, so the bars are only built when the caller enumerates the union with
            // ToList.
            return barParameters.Select(bp => ExtendedMaintenanceNoticeBar.GetBanner(bp));
        }

        /// <summary>
        /// One evaluation bar per parameter entry; whether it shows is read later from the bar's
        /// Visible property.
        /// </summary>
        private IEnumerable<UserControl> GetEvaluationBars(IEnumerable<BannerParameters> barParameters)
        {
            return barParameters.Select(bp => ExtendedEvaluationNoticeBar.GetBanner(bp));
        }

        /// <summary>
        /// Counts sync sources whose last status is neither None nor Success and keeps the newest
        /// LastSync among them. For example, sources with Success, failed at T1, failed at T2 &gt;
        /// T1 and failed with null LastSync give failedCount 3 and lastCheckedTime T2.
        /// </summary>
        public AdBannerParameters GetParametersForAdBanner()
        {
            _log.Debug("GetParametersForAdBanner()");

            // get the number of failed sources
            //
            int failedCount = 0;
            // MinValue is the starting point, so any real LastSync replaces it. If every failed
            // source has a null LastSync, MinValue is passed on.
            DateTime lastCheckedTime = DateTime.MinValue;

            var syncSources = TelneLor.Server.RoleCentralServer.BusinessObjects.SyncSourceList.GetSyncSources();
            foreach (TelneLor.Server.RoleCentralServer.BusinessObjects.SyncSource syncSource in syncSources)
            {
                if (syncSource.LastSyncStatus != TelneLor.Server.RoleCentralServer.BusinessObjects.SyncSource.LastSyncStatusCode.None &&
                    syncSource.LastSyncStatus != TelneLor.Server.RoleCentralServer.BusinessObjects.SyncSource.LastSyncStatusCode.Success)
                {
                    failedCount++;
                    // A failed source with no LastSync still counts as failed but adds no time.
                    if (syncSource.LastSync == null)
                    {
                        _log.DebugFormat("Source with id [{0}] is failed but doesn't have correct LastSync value. It is null.", syncSource.ID);
                    }
                    else
                    {
                        if (syncSource.LastSync > lastCheckedTime)
                        {
                            lastCheckedTime = syncSource.LastSync.GetValueOrDefault();
                        }
                    }
                }
            }

            if (failedCount > 0)
            {
                _log.DebugFormat("There are {0} failed sources. The latest date of failed source is: {1}", failedCount, lastCheckedTime);
                return AdBannerParameters.GetBarParams(lastCheckedTime, failedCount);
            }
            else
            {
                _log.Debug("There are no failed sources.");
                // Null tells callers there is nothing to report.
                return null;
            }
        }

        /// <summary>
        /// Adds the sync banner only when the panel is empty. Repeated refreshes therefore reuse
        /// the control already placed instead of stacking copies.
        /// </summary>
        private void ShowAdBannersOnTableLayoutPannel()
        {
            _log.Debug("Calling ShowAdBannersOnTableLayoutPannel()");
            
            if (activeAdBanner != null && adBannersTableLayoutPanel.Controls.Count == 0)
            {
                _log.Debug("Ad banners table layout panel has no active banner controls. Adding new one");
                adBannersTableLayoutPanel.Controls.Add(activeAdBanner, 0, 0);
            }

            // Repaints the panel so refreshed banner data appears even when no control was added.
            adBannersTableLayoutPanel.Refresh();
        }

        private ExtendedAdSyncNoticeBar GetAdSyncBar(AdBannerParameters barParameters)
        {
            return ExtendedAdSyncNoticeBar.GetBanner(barParameters);
        }


        /// <summary>
        /// On first display: a notice for non-admin mode, license-violation checks for both roles,
        /// then a forced password change if the identity requires it, and finally focus on the
        /// users tab.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            if (!Utils.IsAdminMode)
            {
                MessageBox.Show(Resources.DWGUICODE_OK0_13, Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            // The callbacks set the displayed-violation flags when a violation message is handled.
            RoleHelper.CheckCentralServerLicensesViolation(
                centralServerLicenses: null,
                includeMaximum: false,
                validateOnlyExceeded: false,
                processException: true,
                messageHandler: () => hasCentralServerLicenseViolationAlreadyDisplayed = true);

            MobileGatewayRoleHelper.CheckMobileGatewayLicenseViolation(
                gatewayLicense: null,
                includeMaximum: false,
                processException: true,
                messageHandler: () => hasMobileGatewayLicenseViolationAlreadyDisplayed = true);

            var identity = (ServerIdentity)Csla.ApplicationContext.User.Identity;
            bool requiredPasswordChagne = identity.RequiredPasswordChange;
            // Keeps asking until the password is changed. A false result asks again, and an
            // exception is shown and then also asks again, because the flag is left true.
            while (requiredPasswordChagne)
            {
                try
                {
                    bool? passwordChanged = centralServerUsersControl.InvokeChangeCentralServerUserPassword(identity.UserId, identity.LoginName, identity.Name, ChangeLicensedUserPasswordForm.ShowMode.OnAppStart);

                    if (passwordChanged == null)//if passwordChanged == null then user committed exit - Exit Console
                    {
                        // Without break the loop would prompt again, since requiredPasswordChagne
                        // is still true.
                        Application.Exit();
                        break;
                    }

                    requiredPasswordChagne = !passwordChanged.Value;
                }
                catch (Exception ex)
                {
                    _log.Error("RoleCentralServer: Failed to change user password.", ex);
                    AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
                }
            }

            // set control focus to the currently selected tab
            SetTabControlFocus("Key_Users");
        }

        #endregion Methods (7) 

        #region Events (1) 

        // Occurs after the MainForm is created but before it is shown.
        internal event EventHandler BeforeShown;

        // Raises the BeforeShown event.
        private void OnBeforeShown()
        {
            // The null check avoids a NullReferenceException when nobody has subscribed.
            if (BeforeShown != null)
                BeforeShown(this, EventArgs.Empty);
        }

        // Raises the BeforeShown event, and then the Shown event
        protected override void OnShown(EventArgs e)
        {
            // Subscribers to BeforeShown run before base.OnShown raises the Shown event.
            OnBeforeShown();
            base.OnShown(e);
        }

        #endregion Events (1)

        /// <summary>
        /// If no tab is selected, nothing is refreshed and the toolbar is left as it is.
        /// </summary>
        private void RefreshSelectedTabContent()
        {
            UltraTab selectedTab = ultraTabControlGatewayManagement.SelectedTab;
            if (selectedTab != null)
                RefreshTabContent(selectedTab.Key);
        }

        private void RefreshTabContent(string tabKey)
        {
            // The single-argument form always recalculates toolbar state after the refresh.
            RefreshTabContent(tabKey, true);
        }

        /// <summary>
        /// Dispatches on the tab key. The three settings keys go to RefreshTabSettings, and the
        /// no-license keys refresh nothing but still update the toolbar. An unknown key throws
        /// before any toolbar change.
        /// </summary>
        private void RefreshTabContent(string tabKey, bool updateToolbarIconsState)
        {
            switch (tabKey)
            {
                case "Key_Users":
                    gatewayUsersControl.RefreshTabUsers();
                    break;

                case "Key_Sessions":
                    gatewaySessionsControl.RefreshTabSessions();
                    break;

                case "Key_Settings":
                case TabKeyOTIProxySettings:
                case TabKeyCentralServerSettings:
                    RefreshTabSettings(tabKey);
                    break;

                case TabKeySummary:
                    // perhaps check active node
                    if (navigationTreeViewControl.IsTreeNodeKeyNoLicensesViewMoblileGatewayVisible)
                    {
                        // While the no-license node for the gateway is visible, that view is
                        // refreshed instead of the summary page; the central-server summary
                        // follows the same pattern.
                        RefreshNoLicenseView(TreeNodeKeyNoLicensesViewMoblileGateway);
                        break;
                    }
                    gatewaySummaryPageControl.RefreshTabSummary();
                    break;

                case TabKeyCentralServerSummary:
                    if (navigationTreeViewControl.IsTreeNodeKeyNoLicensesViewCentralServer)
                    {
                        RefreshNoLicenseView(TreeNodeKeyNoLicensesViewCentralServer);
                        break;
                    }
                    RefreshTabCentralServerSummary();
                    break;
                case TabKeyCentralServerSessions:
                    centralServerSessionsControl.RefreshTabCentralServerSessions();
                    break;
                case TabKeyCentralServerUsers:
                    centralServerUsersControl.RefreshTabCentralServerUsers();
                    break;
                case TabKeyOTIProxySummary:
                    otiProxySummaryControl.RefreshTabOTIProxySummary();
                    break;
                case TabKeyOTIProxySessions:
                    otiProxySessionsControl.RefreshTabOTIProxySession();
                    break;
                case "Key_Global Hosts":
                    globalHostListControl.RefreshTabGlobalHostList();
                    break;

                case TabKeyUnattendedEndpoints:
                    unattendedEndpointsUserControl.RefreshGrid(null);
                    break;

                case TabKeyNoLicensesView:
                case TreeNodeKeyNoLicensesViewCentralServer:
                case TreeNodeKeyNoLicensesViewMoblileGateway:
                    break;

                default:
                    // Unknown keys throw, with the key formatted into the message.
                    throw new ArgumentOutOfRangeException("tabKey", string.Format(Resources.DWGUICODE_OK0_7, tabKey));
            }

            // Callers passing false refresh content but leave ribbon groups and tool states
            // untouched.
            if (updateToolbarIconsState)
            {
                UpdateToolbarIconsState(tabKey);
            }
        }

        /// <summary>
        /// Moves keyboard focus to the control behind a tab key. The two no-license node keys
        /// refresh their view instead, and the global hosts and no-licenses keys do nothing.
        /// </summary>
        private void SetTabControlFocus(string tabKey)
        {
            switch (tabKey)
            {
                case "Key_Users":
                    gatewayUsersControl.SetGridFocus();
                    break;
                case "Key_Sessions":
                    gatewaySessionsControl.SetGridFocus();
                    break;
                case "Key_Settings":
                    gatewaySettingsControl.SetGridFocus();
                    break;
                case TabKeySummary:
                    gatewaySummaryPageControl.SetPanelFocus();
                    break;
                case TabKeyCentralServerSummary:
                    centralServerSummaryControl.Focus();
                    break;
                case TabKeyCentralServerUsers:
                    centralServerUsersControl.SetGridFocus();
                    break;
                case TabKeyCentralServerSessions:
                    centralServerSessionsControl.SetGridFocus();
                    break;
                case TabKeyOTIProxySummary:
                    otiProxySummaryControl.SetPanelFocus();
                    break;
                case TabKeyOTIProxySessions:
                    otiProxySessionsControl.Focus();
                    break;
                case TabKeyOTIProxySettings:
                    otiProxySettingsControl.SetGridFocus();
                    break;
                case TabKeyCentralServerSettings:
                    centralServerSettingsControl.SetGridFocus();
                    break;
                case TreeNodeKeyNoLicensesViewCentralServer:
                case TreeNodeKeyNoLicensesViewMoblileGateway:
                    RefreshNoLicenseView(tabKey);
                    break;
                case TabKeyUnattendedEndpoints:
                    unattendedEndpointsUserControl.Focus();
                    break;

                case TabKeyNoLicensesView:
                    break;

                case "Key_Global Hosts":
                    break;

                default:
                    // Any key not listed throws, as RefreshTabContent does.
                    throw new ArgumentOutOfRangeException("tabKey", string.Format(Resources.DWGUICODE_OK0_7, tabKey));
            }
        }

        /// <summary>
        /// Keys other than the three settings keys fall through the switch and do nothing.
        /// </summary>
        private void RefreshTabSettings(string tabKey)
        {
            switch (tabKey)
            {
                case "Key_Settings":
                    gatewaySettingsControl.RefreshTabSettings();
                    break;

                case TabKeyCentralServerSettings:
                    centralServerSettingsControl.RefreshTabSettings();
                    break;

                case TabKeyOTIProxySettings:
                    otiProxySettingsControl.RefreshTabSettings();
                    break;
            }
        }


        // get the settings to use with the settingsgrid on the OTI Proxy settings tab
        private IEnumerable<Setting> GetOtiProxySettings()
        {
            // Only settings whose Visibility is OTIProxy are kept, sorted by Order. ToList makes
            // the list mutable for the removals below.
            var settingsStorage = GetSettings(s => (s.Visibility == Setting.VisibilityEnum.OTIProxy)).ToList();

            var mrcForwardingTypeSetting = settingsStorage.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_MrcForwardingType, StringComparison.InvariantCultureIgnoreCase));

            if (mrcForwardingTypeSetting != null)
            {
                // The stored value is read as an integer and cast to the forwarding type. OTIProxy
                // removes the TCP server address and port. CentralServer removes those and the MRC
                // listening port. Router removes only the listening port. Any other value throws.
                // Without the forwarding setting, nothing is removed.
                switch ((PortForwarding.MrcForwardingType)Convert.ToInt32(mrcForwardingTypeSetting.Value))
                {
                    case PortForwarding.MrcForwardingType.OTIProxy:
                        // remove our NAT Integration settings
                        settingsStorage.Remove(settingsStorage.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)));
                        // If a named setting is absent, FirstOrDefault yields null and List.Remove
                        // returns false without changing the list.
                        settingsStorage.Remove(settingsStorage.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerPort, StringComparison.InvariantCultureIgnoreCase)));
                        break;
                    case PortForwarding.MrcForwardingType.CentralServer:
                        settingsStorage.Remove(settingsStorage.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)));
                        settingsStorage.Remove(settingsStorage.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerPort, StringComparison.InvariantCultureIgnoreCase)));
                        settingsStorage.Remove(settingsStorage.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)));
                        break;

                    case PortForwarding.MrcForwardingType.Router:
                        settingsStorage.Remove(settingsStorage.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)));
                        break;

                    default:
                        throw new NotSupportedException("Unknown MrcForwardingType enum item.");
                }
            }

            return settingsStorage;
        }

        /// <summary>
        /// Loads the full settings list on every call, then filters it with the predicate and
        /// orders it by Order.
        /// </summary>
        private IEnumerable<Setting> GetSettings(Func<Setting, bool> predicate)
        {
            return
                SettingList.GetSettingsList()
                    .Where(predicate)
                    .OrderBy(o => o.Order);
        }

        /// <summary>
        /// Failures are shown in the exception dialog and execution continues, so a broken summary
        /// does not stop tab switching.
        /// </summary>
        public void RefreshTabCentralServerSummary()
        {
            try
            {
                centralServerSummaryControl.RefreshData();
            }
            catch (Exception ex)
            {
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// Recalculates toolbar state for a tab. Refresh, license, about and help are enabled on
        /// every tab that has entries in both strategy dictionaries. Ribbon groups are shown by tab
        /// family. The per-tab strategies add enabled tool keys and list the hidden ones.
        /// </summary>
        private void UpdateToolbarIconsState(string tabKey)
        {
            // set refresh and help icons
            var enabledTools = new List<string>();
            enabledTools.Add(ToolbarToolKeyGeneralRefresh);
            enabledTools.Add(ToolbarToolKeyGeneralLicense);
            enabledTools.Add(ToolbarToolKeyGeneralAbout);
            enabledTools.Add(ToolbarToolKeyGeneralHelp);

            // Ribbon tabs
            var tabActions = ultraMainToolbarsManager.Ribbon.Tabs[ToolbarTabKeyActions];
            // Each group's Visible is assigned for every tab, so groups shown for the previous tab
            // are hidden again.
            tabActions.Groups["Key_Users"].Visible = tabKey == "Key_Users" || tabKey == TabKeyCentralServerUsers;
            tabActions.Groups["Key_Sessions"].Visible = tabKey == "Key_Sessions" || tabKey == TabKeyCentralServerSessions || tabKey == TabKeyOTIProxySessions;
            tabActions.Groups["Key_Settings"].Visible = tabKey == "Key_Settings" || tabKey == TabKeyOTIProxySettings || tabKey == TabKeyCentralServerSettings;
            tabActions.Groups["Key_Global Hosts"].Visible = tabKey == "Key_Global Hosts";
            tabActions.Groups[ToolbarGroupKeyUnattended].Visible = tabKey == TabKeyUnattendedEndpoints;

            Func<IEnumerable<string>> strategy;
            if (toolbarToolsStrategyDictionary.TryGetValue(tabKey, out strategy))
            {
                // A strategy may return null, in which case only the four general tools are
                // enabled.
                var toolsStates = strategy();
                if (toolsStates != null)
                {
                    enabledTools.AddRange(toolsStates);
                }
            }
            else
            {
                // A tab key missing from either dictionary throws, after the ribbon groups have
                // already been updated.
                throw new ArgumentOutOfRangeException("tabKey", string.Format(Resources.DWGUICODE_OK0_7, tabKey));
            }

            var hiddenTools = new List<string>();
            Func<IEnumerable<string>> hiddenButtonsStrategy = null;
            if (toolbarToolsHiddenButtonsDictionary.TryGetValue(tabKey, out hiddenButtonsStrategy))
            {
                hiddenTools.AddRange(hiddenButtonsStrategy());
            }
            else
            {
                throw new ArgumentOutOfRangeException("tabKey", string.Format(Resources.DWGUICODE_OK0_7, tabKey));
            }

            // this makes sure enabled tools match tabKey
            foreach (ToolBase tool in ultraMainToolbarsManager.Tools)
            {
                // Every tool not listed is disabled. For example, if a tab's strategy yields one
                // key, exactly five tools are enabled.
                tool.SharedProps.Enabled = enabledTools.Contains(tool.Key);
            }

            // this makes sure hidden tools are hidden.
            foreach (ToolBase tool in ultraMainToolbarsManager.Tools)
            {
                // Visibility is set in a separate pass, so a tool can be enabled and hidden at the
                // same time.
                tool.SharedProps.Visible = !hiddenTools.Contains(tool.Key);
            }
        }
    }
}
