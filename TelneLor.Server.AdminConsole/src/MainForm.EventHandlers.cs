/*
 * Wires the main form to its child controls, its toolbar and its timers, and routes each event
 * into a few shared routines such as UpdateToolbarIconsState, RefreshTabContent and the banner
 * refreshes. Before* events from the user, session, settings and summary controls are answered by
 * setting Cancel from a toolbar tool's Enabled state or a tab's visibility, so the toolbar state
 * gates actions however they are started. Activating a navigation tree node picks the tab to show,
 * including the no-license tab, then updates the toolbar and focus. Timer callbacks run off the UI
 * thread and marshal their work through Invoke. The license check timer is stopped while it runs
 * and re-armed afterwards as a one-shot, and closing the form detaches the handlers before saving
 * user settings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.RoleCentralServer;
using TelneLor.Server.AdminConsole.RoleMobileGateway;
using static TelneLor.Server.Common.ExceptionHandler;
using TelneLor.Server.Strings;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;

namespace TelneLor.Server.AdminConsole
{
    public partial class MainForm : Form
    {
        #region Private methods
        /// <summary>
        /// Removes every subscription that the form holds on itself, its toolbar and its child
        /// controls, including FormClosing while FormClosing is running; this is allowed because
        /// the delegate list being invoked is not changed by the removal.
        /// </summary>
        private void DetachEvents()
        {
            // The summary control's key handler is detached first; the remaining groups follow the
            // same order as the controls' event handlers below.
            centralServerSummaryControl.KeyDown -= tilePanelCentralServerSummary_KeyDown;
            
            ultraMainToolbarsManager.ToolClick -= ultraMainToolbarsManager_ToolClick;
            bannersTableLayoutPanel.ControlRemoved -= bannersTableLayoutPanel_ControlRemoved;
            Load -= MainForm_Load;
            Shown -= MainForm_Shown;
            FormClosing -= MainForm_FormClosing;
            
            globalHostListControl.UpdateToolbarIconsState -= globalHostListControl_UpdateToolbarIconsState;
            globalHostListControl.GlobalHostsDeleteStateChanged -= globalHostListControl_GlobalHostsDeleteStateChanged;
            globalHostListControl.GlobalHostsListView_KeyDown -= globalHostListControl_GlobalHostsListView_KeyDown;
            globalHostListControl.GlobalHostsUltraTree_KeyDown -= globalHostListControl_GlobalHostsUltraTree_KeyDown;

            // The gateway summary page only raises a refresh request, which is answered by
            // RefreshTabContent for the summary tab.
            gatewaySummaryPageControl.RefreshSummaryPageInvoked -= GatewaySummaryPageControl_RefreshSummaryPageInvoked;
            
            navigationTreeViewControl.TreeView_NodeAfterActivate -= navigationTreeViewControl_TreeView_NodeAfterActivate;
            navigationTreeViewControl.ToolbarIconsStateChanged -= navigationTreeViewControl_ToolbarIconsStateChanged;
            navigationTreeViewControl.LicenseNotificationBannersChanged -= navigationTreeViewControl_LicenseNotificationBannersChanged;

            gatewayUsersControl.ToolbarIconsStateChanged -= gatewayUsersControl1_ToolbarIconsStateChanged;
            gatewayUsersControl.CurrentIdentityChanged -= gatewayUsersControl1_CurrentIdentityChanged;
            gatewayUsersControl.BeforeEditSelectedUser -= gatewayUsersControl1_BeforeEditSelectedUser;
            gatewayUsersControl.BeforeAddNewUser -= gatewayUsersControl1_BeforeAddNewUser;
            gatewayUsersControl.BeforeDeleteUser -= gatewayUsersControl1_BeforeDeleteUser;
            gatewayUsersControl.BeforeRefreshUser -= gatewayUsersControl1_BeforeRefreshUser;

            centralServerUsersControl.ToolbarIconsStateChanged -= centralServerUsersControl_ToolbarIconsStateChanged;
            centralServerUsersControl.CurrentIdentityChanged -= centralServerUsersControl_CurrentIdentityChanged;
            centralServerUsersControl.BeforeEditSelectedUser -= centralServerUsersControl_BeforeEditSelectedUser;
            centralServerUsersControl.BeforeAddNewUser -= centralServerUsersControl_BeforeAddNewUser;
            centralServerUsersControl.BeforeDeleteUser -= centralServerUsersControl_BeforeDeleteUser;
            centralServerUsersControl.BeforeRefreshUser -= centralServerUsersControl_BeforeRefreshUser;

            gatewaySessionsControl.ToolbarIconsStateChanged -= gatewaySessionsControl_ToolbarIconsStateChanged;
            gatewaySessionsControl.BeforeShowSelectedSessionDetails -= gatewaySessionsControl_BeforeShowSelectedSessionDetails;
            gatewaySessionsControl.BeforeShowGatewaySessionDetails -= gatewaySessionsControl_BeforeShowGatewaySessionDetails;
            gatewaySessionsControl.BeforeTerminateSelectedSession -= gatewaySessionsControl_BeforeTerminateSelectedSession;
            gatewaySessionsControl.BeforeRefreshSessionDetails -= gatewaySessionsControl_BeforeRefreshSessionDetails;

            centralServerSessionsControl.ToolbarIconsStateChanged -= centralServerSessionsControl_ToolbarIconsStateChanged;
            centralServerSessionsControl.BeforeRefreshSessionDetails -= centralServerSessionsControl_BeforeRefreshSessionDetails;
            centralServerSessionsControl.BeforeTerminateSelectedSession -= centralServerSessionsControl_BeforeTerminateSelectedSession;

            otiProxySessionsControl.ToolbarIconsStateChanged -= otiProxySessionsControl1_ToolbarIconsStateChanged;
            otiProxySessionsControl.BeforeRefreshSessionDetails -= otiProxySessionsControl1_BeforeRefreshSessionDetails;
            otiProxySessionsControl.BeforeTerminateSelectedSession -= otiProxySessionsControl1_BeforeTerminateSelectedSession;

            gatewaySettingsControl.ToolbarIconsStateChanged -= gatewaySettingsControl_ToolbarIconsStateChanged;
            gatewaySettingsControl.BeforeEditSettings -= gatewaySettingsControl_BeforeEditSettings;
            gatewaySettingsControl.BeforeRefreshSettings -= gatewaySettingsControl_BeforeRefreshSettings;

            centralServerSettingsControl.ToolbarIconsStateChanged -= centralServerSettingsControl_ToolbarIconsStateChanged;
            centralServerSettingsControl.BeforeEditSettings -= centralServerSettingsControl_BeforeEditSettings;
            centralServerSettingsControl.BeforeRefreshSettings -= centralServerSettingsControl_BeforeRefreshSettings;

            otiProxySettingsControl.ToolbarIconsStateChanged -= otiProxySettingsControl_ToolbarIconsStateChanged;
            otiProxySettingsControl.BeforeEditSettings -= otiProxySettingsControl_BeforeEditSettings;
            otiProxySettingsControl.BeforeRefreshSettings -= otiProxySettingsControl_BeforeRefreshSettings;

            otiProxySummaryControl.BeforeRefreshSummary -= otiProxySummaryControl_BeforeRefreshSummary;

            unattendedEndpointsUserControl.ToolbarIconsStateChanged -= unattendedEndpointsUserControl_ToolbarIconsStateChanged;
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Each ToolbarIconsStateChanged handler recomputes the toolbar for the tab that belongs to
        /// its control, so the tab key passed here must match the key of that control's tab.
        /// </summary>
        private void unattendedEndpointsUserControl_ToolbarIconsStateChanged(object sender, EventArgs e)
        {
            UpdateToolbarIconsState(TabKeyUnattendedEndpoints);
        }

        /// <summary>
        /// Sets Cancel to true when the General Refresh tool is disabled. For example, if that
        /// tool's SharedProps.Enabled is false, Cancel becomes true and the summary control is
        /// asked to skip its refresh.
        /// </summary>
        private void otiProxySummaryControl_BeforeRefreshSummary(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled;
        }

        private void otiProxySettingsControl_BeforeRefreshSettings(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled;
        }

        /// <summary>
        /// Edit requests are gated on the Settings Edit tool, not on the Refresh tool used by the
        /// neighbouring handlers.
        /// </summary>
        private void otiProxySettingsControl_BeforeEditSettings(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeySettingsEdit].SharedProps.Enabled;
        }

        private void otiProxySettingsControl_ToolbarIconsStateChanged(object sender, EventArgs e)
        {
            UpdateToolbarIconsState(TabKeyOTIProxySettings);
        }

        private void centralServerSettingsControl_BeforeRefreshSettings(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled;
        }

        private void centralServerSettingsControl_BeforeEditSettings(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeySettingsEdit].SharedProps.Enabled;
        }

        private void centralServerSettingsControl_ToolbarIconsStateChanged(object sender, EventArgs e)
        {
            UpdateToolbarIconsState(TabKeyCentralServerSettings);
        }

        private void gatewaySettingsControl_BeforeRefreshSettings(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled;
        }

        private void gatewaySettingsControl_BeforeEditSettings(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeySettingsEdit].SharedProps.Enabled;
        }

        /// <summary>
        /// Uses the literal key "Key_Settings" rather than a named constant; the string must match
        /// the tab's key exactly or the toolbar is updated for a different tab.
        /// </summary>
        private void gatewaySettingsControl_ToolbarIconsStateChanged(object sender, EventArgs e)
        {
            UpdateToolbarIconsState("Key_Settings");
        }

        /// <summary>
        /// Termination is gated on the Sessions Terminate tool, so a session cannot be ended
        /// through the control while that tool is disabled.
        /// </summary>
        private void otiProxySessionsControl1_BeforeTerminateSelectedSession(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeySessionsTerminate].SharedProps.Enabled;
        }

        private void otiProxySessionsControl1_BeforeRefreshSessionDetails(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled;
        }

        private void otiProxySessionsControl1_ToolbarIconsStateChanged(object sender, EventArgs e)
        {
            UpdateToolbarIconsState(TabKeyOTIProxySessions);
        }

        private void centralServerSessionsControl_BeforeTerminateSelectedSession(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeySessionsTerminate].SharedProps.Enabled;
        }

        private void centralServerSessionsControl_BeforeRefreshSessionDetails(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled;
        }

        private void centralServerSessionsControl_ToolbarIconsStateChanged(object sender, EventArgs e)
        {
            UpdateToolbarIconsState(TabKeyCentralServerSessions);
        }

        private void gatewaySessionsControl_BeforeRefreshSessionDetails(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled;
        }

        private void gatewaySessionsControl_BeforeTerminateSelectedSession(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeySessionsTerminate].SharedProps.Enabled;
        }

        /// <summary>
        /// Gateway session details have two gates: this one follows the Sessions Details tool,
        /// while the handler below follows the Sessions tab's visibility.
        /// </summary>
        private void gatewaySessionsControl_BeforeShowGatewaySessionDetails(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeySessionsDetails].SharedProps.Enabled;
        }

        /// <summary>
        /// Cancels showing details whenever the gateway Sessions tab is hidden, whatever the state
        /// of the toolbar tools.
        /// </summary>
        private void gatewaySessionsControl_BeforeShowSelectedSessionDetails(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraTabControlGatewayManagement.Tabs["Key_Sessions"].Visible;
        }

        private void gatewaySessionsControl_ToolbarIconsStateChanged(object sender, EventArgs e)
        {
            // The gateway sessions tab is addressed by its literal key "Key_Sessions".
            UpdateToolbarIconsState("Key_Sessions");
        }

        private void centralServerUsersControl_BeforeRefreshUser(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled;
        }

        /// <summary>
        /// Delete, add and edit requests from the central server users control are each gated on
        /// their matching Users tool.
        /// </summary>
        private void centralServerUsersControl_BeforeDeleteUser(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyUsersDelete].SharedProps.Enabled;
        }

        private void centralServerUsersControl_BeforeAddNewUser(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyUsersAdd].SharedProps.Enabled;
        }

        private void centralServerUsersControl_BeforeEditSelectedUser(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyUsersEdit].SharedProps.Enabled;
        }

        /// <summary>
        /// The identity string carried by the event is forwarded unchanged to the status bar.
        /// </summary>
        private void centralServerUsersControl_CurrentIdentityChanged(object sender, ValueEventArgs<string> e)
        {
            UpdateStatusBar(e.Value);
        }

        private void centralServerUsersControl_ToolbarIconsStateChanged(object sender, EventArgs e)
        {
            UpdateToolbarIconsState(TabKeyCentralServerUsers);
        }

        private void gatewayUsersControl1_BeforeRefreshUser(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled;
        }

        private void gatewayUsersControl1_BeforeDeleteUser(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyUsersDelete].SharedProps.Enabled;
        }

        private void gatewayUsersControl1_BeforeAddNewUser(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyUsersAdd].SharedProps.Enabled;
        }

        private void gatewayUsersControl1_BeforeEditSelectedUser(object sender, CancelEventArgs e)
        {
            e.Cancel = !ultraMainToolbarsManager.Tools[ToolbarToolKeyUsersEdit].SharedProps.Enabled;
        }

        private void gatewayUsersControl1_CurrentIdentityChanged(object sender, ValueEventArgs<string> e)
        {
            UpdateStatusBar(e.Value);
        }

        private void gatewayUsersControl1_ToolbarIconsStateChanged(object sender, EventArgs e)
        {
            // The gateway users tab is addressed by its literal key "Key_Users"; the central
            // server users control above uses a named constant.
            UpdateToolbarIconsState("Key_Users");
        }

        private void navigationTreeViewControl_LicenseNotificationBannersChanged(object sender, EventArgs e)
        {
            // Banners are rebuilt whenever the navigation tree reports a change to its
            // license-driven nodes.
            RefreshLicenseNotificationBanners();
        }

        private void navigationTreeViewControl_ToolbarIconsStateChanged(object sender, ValueEventArgs<string> e)
        {
            // Unlike the child controls, the navigation tree supplies the tab key itself in
            // e.Value.
            UpdateToolbarIconsState(e.Value);
        }

        /// <summary>
        /// The node key is used directly as the tab key, so every navigable node's key must also be
        /// a key in the tab control's Tabs collection. Activation with a null node does nothing.
        /// </summary>
        private void navigationTreeViewControl_TreeView_NodeAfterActivate(object sender, Infragistics.Win.UltraWinTree.NodeEventArgs e)
        {
            if (e.TreeNode != null)
            {
                // The tab content is refreshed before the tab is switched, so the newly selected
                // tab already shows current data.
                var tabKey = e.TreeNode.Key;

                //update current object data shown across all controls on the active tab
                RefreshTabContent(tabKey, false);

                //switch tab and make it visible
                bool showNoLicenseTab = e.TreeNode.Key.Contains(TabKeyNoLicensesView) && e.TreeNode.Visible ||
                                        //do not show the no-license for section tab if the node has a sub-node that is visible (appears to be licensed)
                                         e.TreeNode.Parent == null && ((Infragistics.Shared.SubObjectsCollectionBase)e.TreeNode.Nodes).All.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>().Any(item => item.Key.Contains(TabKeyNoLicensesView) && item.Visible) ||
                                         e.TreeNode.Parent != null && ((Infragistics.Shared.SubObjectsCollectionBase)e.TreeNode.Parent.Nodes).All.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>().Any(item => item.Key.Contains(TabKeyNoLicensesView) && item.Visible);

                // showNoLicenseTab is true in any of three cases, because && binds tighter than
                // ||: the node itself is a visible no-license node; the node is a root with a
                // visible no-license child; or the node's parent has a visible no-license child.
                // Example: activating a licensed child whose sibling no-license node is visible
                // makes the third case true, so the no-license tab is selected instead of the
                // child's tab.
                ultraTabControlGatewayManagement.SelectedTab = tabKey.Contains(TabKeyNoLicensesView) || showNoLicenseTab ? ultraTabControlGatewayManagement.Tabs[TabKeyNoLicensesView] : ultraTabControlGatewayManagement.Tabs[tabKey];

                // Only the tab whose key equals tabKey can stay visible, and only while the
                // no-license tab is not shown; every other application tab is hidden.
                foreach (var tabName in _applicationTabsList)
                    ultraTabControlGatewayManagement.Tabs[tabName].Visible = tabKey == tabName && !showNoLicenseTab;
                // The no-license tab is always visible when it was activated directly by its exact
                // key; otherwise its visibility follows showNoLicenseTab, so with showNoLicenseTab
                // true it is the only tab left visible.
                ultraTabControlGatewayManagement.Tabs[TabKeyNoLicensesView].Visible = tabKey == TabKeyNoLicensesView ? true : showNoLicenseTab;
                //update toolbar icons
                UpdateToolbarIconsState(tabKey);

                // Focus is set last, after the visibility changes have settled which tab is shown.
                SetTabControlFocus(tabKey);
            }

        }

        /// <summary>
        /// A refresh request from the summary page reloads only the summary tab.
        /// </summary>
        private void GatewaySummaryPageControl_RefreshSummaryPageInvoked(object sender, EventArgs e)
        {
            RefreshTabContent(TabKeySummary);
        }

        /// <summary>
        /// Ctrl+C, Ctrl+V and Ctrl+X each act only when Control is held and the matching popup menu
        /// tool is enabled, so a plain C, V or X does nothing here. F5 refreshes the Global Hosts
        /// tab whatever modifiers are held, as long as Refresh is enabled. The tree view handles no
        /// Enter key, unlike the list view below.
        /// </summary>
        private void globalHostListControl_GlobalHostsUltraTree_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.C:
                    if (e.Control && ultraMainToolbarsManager.Tools[KeyToolbarPopupMenuItemCopy].SharedProps.Enabled)
                        globalHostListControl.GlobalHostCopy();
                    break;
                case Keys.V:
                    if (e.Control && ultraMainToolbarsManager.Tools[KeyToolbarPopupMenuItemPaste].SharedProps.Enabled)
                        globalHostListControl.GlobalHostPaste();
                    break;
                case Keys.X:
                    if (e.Control && ultraMainToolbarsManager.Tools[KeyToolbarPopupMenuItemCut].SharedProps.Enabled)
                        globalHostListControl.GlobalHostCut();
                    break;
                case Keys.F5:
                    if (ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled)
                        RefreshTabContent("Key_Global Hosts");
                    break;
            }
        }
        
        private void globalHostListControl_GlobalHostsListView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.C:
                    if (e.Control && ultraMainToolbarsManager.Tools[KeyToolbarPopupMenuItemCopy].SharedProps.Enabled)
                        globalHostListControl.GlobalHostCopy();
                    break;
                case Keys.V:
                    if (e.Control && ultraMainToolbarsManager.Tools[KeyToolbarPopupMenuItemPaste].SharedProps.Enabled)
                        globalHostListControl.GlobalHostPaste();
                    break;
                case Keys.X:
                    if (e.Control && ultraMainToolbarsManager.Tools[KeyToolbarPopupMenuItemCut].SharedProps.Enabled)
                        globalHostListControl.GlobalHostCut();
                    break;
                // In the list view, Enter opens the selected global host for editing when the
                // Global Hosts Edit tool is enabled.
                case Keys.Enter:
                    if (ultraMainToolbarsManager.Tools[ToolbarToolKeyGlobalHostsEdit].SharedProps.Enabled)
                        globalHostListControl.EditSelectedGlobalHost();
                    break;
                case Keys.F5:
                    if (ultraMainToolbarsManager.Tools[ToolbarToolKeyGeneralRefresh].SharedProps.Enabled)
                        RefreshTabContent("Key_Global Hosts");
                    break;
            }
        }

        /// <summary>
        /// The delete tool's Enabled state is set straight from the event value, without going
        /// through UpdateToolbarIconsState; a later full toolbar update may set it again.
        /// </summary>
        private void globalHostListControl_GlobalHostsDeleteStateChanged(object sender, ValueEventArgs<bool> e)
        {
            ultraMainToolbarsManager.Tools[ToolbarToolKeyGlobalHostsDelete].SharedProps.Enabled = e.Value;
        }

        private void globalHostListControl_UpdateToolbarIconsState(object sender, EventArgs e)
        {
            UpdateToolbarIconsState("Key_Global Hosts");
        }

        /// <summary>
        /// Handlers are detached before settings are saved, so events raised by child controls
        /// while the form closes no longer reach the form. This runs whatever the state of
        /// e.Cancel.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            DetachEvents();

            SaveUserSettings();
        }

        /// <summary>
        /// Clipboard changes update the toolbar only while Global Hosts is the active tab; on any
        /// other tab the event is ignored.
        /// </summary>
        private void ClipboardChanged(object sender, ClipboardMonitor.ClipboardChangedEventArgs e)
        {
            if ("Key_Global Hosts" == ultraTabControlGatewayManagement.ActiveTab.Key)
            {
                UpdateToolbarIconsState("Key_Global Hosts");
            }
        }

        /// <summary>
        /// Startup order: tree nodes are hidden and their state updated, a silent license check
        /// runs, then both banner sets are built, and user settings are loaded last.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            navigationTreeViewControl.HideNoLicenseNodes();
            navigationTreeViewControl.UpdateStateOfTreeNodes();

            // Runs the license check on the UI thread with true boxed as the state, so it only
            // logs and shows no violation dialogs. Invoke called from the owning thread runs the
            // delegate at once. The call also stops and re-arms _licenseCheckTimer, so the timer
            // must already exist at this point.
            TimerLicenseCheckTick(true);
            RefreshLicenseNotificationBanners();
            RefreshAdNotificationBanners();

            // Any exception thrown by the license lookup, of any type, counts as no valid license;
            // the unattended endpoints grid is filled only when the lookup returns without
            // throwing.
            bool isLicenseValid = false;
            try
            {
                //refresh unattended tab content if license is found & valid
                RoleHelper.GetLicenseOrThrowException();
                isLicenseValid = true;
            }
            catch 
            {
                isLicenseValid = false;
            }
            if (isLicenseValid)
                unattendedEndpointsUserControl.RefreshGrid(null);

            // User settings are applied after the tabs, nodes and banners are prepared.
            LoadUserSettings();
        }

        /// <summary>
        /// Timer callbacks run on a thread-pool thread, so the banner refresh is passed to the UI
        /// thread through Invoke, which blocks until it finishes. An exception from Invoke, for
        /// example when the form is already disposed, is logged with its message only and not
        /// rethrown.
        /// </summary>
        private void TimerRefreshNotificationBannersTick(Object state)
        {
            //NOTE: timer callback is executed in a separate thread. need to call the Control.Invoke method.
            try
            {
                this.Invoke(new Action(delegate
                {
                    RefreshLicenseNotificationBanners();
                }));
            }
            catch (Exception exc)
            {
                _log.ErrorFormat("Error invoking notification banners refresh. Exception: {0}", exc.Message);
            }
        }

        /// <summary>
        /// Same pattern as the license banner callback, for the AD notification banners.
        /// </summary>
        private void TimerRefreshAdNotificationBannerTick(Object state)
        {
            try
            {
                this.Invoke(new Action(delegate
                {
                    RefreshAdNotificationBanners();
                }));
            }
            catch (Exception exc)
            {
                _log.ErrorFormat("Error invoking AD sync notification banners refresh. Exception: {0}", exc.Message);
            }
        }

        /// <summary>
        /// The parameter is typed object to match the timer callback signature; the timer passes
        /// its state object, and Load passes a boxed true.
        /// </summary>
        private void TimerLicenseCheckTick(Object silent)
        {
            //interrupt timer until the event finishes, otherwise an exception thrown during the check would stop further iterations.

            _licenseCheckTimer.Change(Timeout.Infinite, Timeout.Infinite);

            // Because the timer was stopped first, a slow or failing check cannot overlap the next
            // tick. Any exception is logged and shown in a dialog that lets the program continue.
            try
            {
                this.Invoke(new Action(() =>
                {
                    bool silentMode = false; //true if this method is called during this process start up
                    // Any state that is not a bool, including null, leaves silentMode false, so
                    // timer ticks without a bool state run the full non-silent check.
                    if ( silent != null && silent is bool) {
                        silentMode = (bool)silent;
                    }
                    TelneLor.Server.RoleCentralServer.BusinessObjects.License centralServerLicense = TelneLor.Server.RoleCentralServer.BusinessObjects.License.GetLicense();

                    // The central server nodes are refreshed with true only when both the DRS and
                    // the MRC status are LicenseNotFound; if either one has another status the
                    // argument is false.
                    navigationTreeViewControl.RefreshCSNodesAfterLicenseChange(centralServerLicense.LicenseStatusDRS == LicenseStatus.LicenseNotFound &&
                                                                               centralServerLicense.LicenseStatusMRC == LicenseStatus.LicenseNotFound);

                    TelneLor.Server.RoleMobileGateway.BusinessObjects.License mobileLicense = TelneLor.Server.RoleMobileGateway.BusinessObjects.License.GetLicense();

                    // The mobile gateway nodes follow a single status: true only when that license
                    // is LicenseNotFound.
                    navigationTreeViewControl.RefreshMGNodesAfterLicenseChange(mobileLicense.LicenseStatus == LicenseStatus.LicenseNotFound);

                    // Silent mode, as used at startup, writes the license statuses to the log and
                    // skips the violation checks below.
                    if (silentMode)
                    {
                        LogLicenseInfo(centralServerLicense, mobileLicense);

                    }

                    if (!silentMode)
                    {
                        // Each violation check runs only while its flag is false. The callback
                        // passed in sets the flag, so once it has run, later ticks skip that check
                        // for the rest of the form's life.
                        if (!hasMobileGatewayLicenseViolationAlreadyDisplayed)
                        {
                            MobileGatewayRoleHelper.CheckMobileGatewayLicenseViolation(mobileLicense, false, false, () => { hasMobileGatewayLicenseViolationAlreadyDisplayed = true; });
                        }

                        if (!hasCentralServerLicenseViolationAlreadyDisplayed)
                        {
                            RoleHelper.CheckCentralServerLicensesViolation(centralServerLicense, false, false, false, () => { hasCentralServerLicenseViolationAlreadyDisplayed = true; });
                        }
                    }

                }));
            }
            catch (Exception exc)
            {
                // The check failure is logged with the full exception before the dialog is shown.
                _log.Error("Exception occured during periodical checking license.", exc);

                AppExceptionHandler.ShowThreadExceptionDialog(exc, PostExceptionAction.Continue);
            }

            //re-enable timer
            _licenseCheckTimer.Change(LicenseCheckPeriod * 1000, Timeout.Infinite);
        }
 
        /// <summary>
        /// Each license is logged only when it is not null, so either one may be missing without an
        /// error. Statuses are written through ToDescription.
        /// </summary>
        private void LogLicenseInfo(TelneLor.Server.RoleCentralServer.BusinessObjects.License centralServerLicense, TelneLor.Server.RoleMobileGateway.BusinessObjects.License mobileLicense)
        {
            _log.Info("License info found for user: ");
            if (null != centralServerLicense) {
                _log.InfoFormat("DRS license sataus: {0}", centralServerLicense.LicenseStatusDRS.ToDescription());
                _log.InfoFormat("MRC license satus: {0}", centralServerLicense.LicenseStatusMRC.ToDescription());
            }
            if (null != mobileLicense) {
                _log.InfoFormat("MobileGateway license sataus: {0}",mobileLicense.LicenseStatus.ToDescription());
            }
        }

        #endregion

    }
}
