/*
 * Main administration window: the constructor builds the designer controls, wires their events,
 * applies grid and dialog resources and a visual style, and reads the license check period from
 * the application config. It then checks that the console's assembly version matches the connected
 * service's version and kills the process on a mismatch. After that it fills the status bar from
 * the Csla identity and starts four System.Threading timers for banner refreshes, user refreshes
 * and the license check. Last, it prepares the banner panels and the host list tree. The order
 * matters: controls must exist before events are attached to them, and the banner stack is only
 * created after the timers have started.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.NotificationBanners;
using TelneLor.Server.AdminConsole.RoleCentralServer;
using TelneLor.Server.AdminConsole.RoleMobileGateway;
using TelneLor.Server.AdminConsole.RoleOtiProxy;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Configuration;
using TelneLor.Server.Interfaces;
using Infragistics.Shared;
using Infragistics.Win.UltraWinToolbars;

#endregion

namespace TelneLor.Server.AdminConsole
{
    public partial class MainForm : Form
    {
        #region Private Consts

        /// <summary>
        /// Keys for the content tabs. Several of them hold the same strings as the toolbar group
        /// keys below, so changing one constant does not change its twin.
        /// </summary>
        private const string TabKeyUsers = "Key_Users";
        private const string TabKeySettings = "Key_Settings";
        private const string TabKeySummary = "Key_Summary";
        private const string TabKeyCentralServerSummary = "Key_CentralServer_Summary";
        private const string TabKeyCentralServerUsers = "Key_CentralServer_Users";
        private const string TabKeyCentralServerSessions = "Key_CentralServer_Sessions";
        private const string TabKeyOTIProxySummary = "Key_OTIProxy_Summary";
        private const string TabKeyOTIProxySessions = "Key_OTIProxy_Sessions";
        private const string TabKeyOTIProxySettings = "Key_OTIProxy_Settings";
        private const string TabKeyCentralServerSettings = "Key_CentralServer_Settings";
        private const string TabKeyNoLicensesView = "Key_No_License_View";
        private const string TabKeyGlobalHostList = "Key_Global Hosts";
        private const string TabKeySessions = "Key_Sessions";
        private const string TabKeyUnattendedEndpoints = "Key_Unattended_Endpoints";

        private const string TreeNodeKeyNoLicensesViewCentralServer = "Key_No_License_View_CentralServer";
        private const string TreeNodeKeyNoLicensesViewMoblileGateway = "Key_No_License_View_MobileGateway";

        private const string ToolbarTabKeyActions = "Key_Actions";

        /// <summary>
        /// Ribbon group keys. Users, Sessions, Settings and Global Hosts share their string values
        /// with the matching tab keys above.
        /// </summary>
        private const string ToolbarGroupKeyUsers = "Key_Users";
        private const string ToolbarGroupKeySessions = "Key_Sessions";
        private const string ToolbarGroupKeySettings = "Key_Settings";
        private const string ToolbarGroupKeyGlobalHosts = "Key_Global Hosts";
        private const string ToolbarGroupKeyUnattended = "Key_Unattended";

        /// <summary>
        /// Keys of individual toolbar tools, matched against the key of the tool that was clicked
        /// or enabled.
        /// </summary>
        private const string ToolbarToolKeyUsersEdit = "Key_Users Edit";
        private const string ToolbarToolKeyUsersAdd = "Key_Users Add";
        private const string ToolbarToolKeyUsersDelete = "Key_Users Delete";
        private const string ToolbarToolKeyUsersChangePassword = "Key_Users Change Password";
        private const string ToolbarToolKeyUsersEnable = "Key_Users Enable";
        private const string ToolbarToolKeyUsersDisable = "Key_Users Disable";
        private const string ToolbarToolKeyUsersImport = "Key_Users Import";
        private const string ToolbarToolKeyUsersExport = "Key_Users Export";
        private const string ToolbarToolKeyUsersImportAD = "Key_Users ImportAD";
        private const string ToolbarToolKeyUsersADSyncManager = "Key_Users AD Sync Manager";
        private const string ToolbarToolKeyUsersChangeLicense = "Key_Change License";
        private const string ToolbarToolKeyUsersChangePermissions = "Key_Change Permissions";

        private const string ToolbarToolKeySessionsDetails = "Key_Sessions Details";
        private const string ToolbarToolKeySessionsTerminate = "Key_Sessions Terminate";

        private const string ToolbarToolKeySettingsEdit = "Key_Settings Edit";

        private const string ToolbarToolKeyGeneralRefresh = "Key_General Refresh";
        private const string ToolbarToolKeyGeneralLicense = "Key_General License";
        private const string ToolbarToolKeyGeneralAbout = "Key_General About";
        private const string ToolbarToolKeyGeneralHelp = "Key_General Help";

        private const string ToolbarToolKeyUnattendedApprove = "Key_Unattended Approve";
        private const string ToolbarToolKeyUnattendedBlock = "Key_Unattended Block";
        private const string ToolbarToolKeyUnattendedDelete = "Key_Unattended Delete";

        private const string ToolbarToolKeyGlobalHostsEdit = "Key_GlobalHosts Edit";
        private const string ToolbarToolKeyGlobalHostsAdd = "Key_GlobalHosts Add";
        private const string ToolbarToolKeyGlobalHostsAddFolder = "Key_GlobalHosts Add Folder";
        private const string ToolbarToolKeyGlobalHostsDelete = "Key_GlobalHosts Delete";
        private const string ToolbarToolKeyGlobalHostsImport = "Key_GlobalHosts Import From File";
        private const string ToolbarToolKeyGlobalHostsImportFromAD = "Key_GlobalHosts Import From AD";
        private const string ToolbarToolKeyGlobalHostsExport = "Key_GlobalHosts Export";
        /// <summary>
        /// Unlike its neighbours, this key follows the popup-menu naming pattern, so its value must
        /// match the popup menu tool's key, not a GlobalHosts-style key.
        /// </summary>
        private const string ToolbarToolKeyGlobalHostsRenameFolder = "Key_Popup Menu Item Rename";

        /// <summary>
        /// Grid column keys for the users and settings grids.
        /// </summary>
        private const string ColumnKeyUsersEnabled = "ColumnKey_Enabled";
        private const string ColumnKeyUserID = "ColumnKey_User ID";

        private const string ColumnKeySettingsID = "ColumnKey_Name";
        private const string ColumnKeySettingsName = "ColumnKey_Display Name";
        private const string ColumnKeySettingsValue = "ColumnKey_Value";

        /// <summary>
        /// An alias of TabKeyUsers, so renaming that tab key also changes the default node key.
        /// </summary>
        private const string DefaultSelectedNodeMobileGatewayKey = TabKeyUsers;

        /// <summary>
        /// Panel keys used with ultraStatusBar.Panels in the constructor to set server, login and
        /// permission texts.
        /// </summary>
        private const string StatusBarKey_Server = "StatusBarKey_Server";
        private const string StatusBarKey_User = "StatusBarKey_User";
        private const string StatusBarKey_Permission = "StatusBarKey_Permission";

        /// <summary>
        /// Keys of tools in the global hosts popup menu, whose menu tool is passed to
        /// globalHostListControl in the constructor.
        /// </summary>
        private const string KeyToolbarPopupMenuAdd = "Key_Popup Menu Item Add";
        private const string KeyToolbarPopupMenuImport = "Key_Popup Menu Import";
        private const string KeyToolbarPopupMenuSorting = "Key_Popup Menu Sorting";
        private const string KeyToolbarPopupMenuItemCopy = "Key_Popup Menu Item Copy";
        private const string KeyToolbarPopupMenuItemPaste = "Key_Popup Menu Item Paste";
        private const string KeyToolbarPopupMenuItemCut = "Key_Popup Menu Item Cut";
        private const string KeyToolbarPopupMenuItemUseIPSorting = "Key_Popup Menu Item IP Sorting";
        private const string KeyToolbarPopupMenuItemSortFolderFirst = "Key_Popup Menu Item Folder Listed First";

        private const string HelpGuidePath = "http://documentation.vendor.example/dmg";

        private const string ColumnKey_Edit = "ColumnKey_Edit";

        private const int MaxBannersCount = 3;

        /// <summary>
        /// Milliseconds: 600000 is 10 minutes. The constructor uses it as both the due time and the
        /// period of the notification banner timer.
        /// </summary>
        private const int RefreshNotificationBannersInterval = 600000;

        /// <summary>
        /// 120000 ms is 2 minutes, the due time and period of the AD notification banner timer.
        /// </summary>
        private const int RefreshAdNotificationBannersInterval = 120000;

        /// <summary>
        /// 60000 ms is 1 minute, the due time and period of the authenticated user refresh timer.
        /// </summary>
        private const int RefreshAuthenticatedUserInterval = 60000;

        #endregion

        #region Private Timers

        /// <summary>
        /// Thread-pool timers created in the constructor. Their callbacks run off the UI thread.
        /// Holding them in readonly fields keeps them referenced, so they are not collected while
        /// the form lives.
        /// </summary>
        private readonly System.Threading.Timer _refreshNotificationBannersTimer;
        private readonly System.Threading.Timer _refreshAdNotificationBannersTimer;
        private readonly System.Threading.Timer _refreshAuthenticatedUserTimer;
        private readonly System.Threading.Timer _licenseCheckTimer;

        #endregion

        #region Private Fields

        /// <summary>
        /// Maps from a string key to a function that yields a sequence of string keys, plus a map
        /// from a key to a click action. All three are left null by the field declarations and are
        /// expected to be filled by SetupToolbarToolsStrategy.
        /// </summary>
        private Dictionary<string, Func<IEnumerable<string>>> toolbarToolsStrategyDictionary;
        private Dictionary<string, Func<IEnumerable<string>>> toolbarToolsHiddenButtonsDictionary;
        private Dictionary<string, Action> toolbarToolsButtonOnClick;

        /// <summary>
        /// Thirteen tab keys grouped by role: gateway, central server, global hosts and proxy.
        /// TabKeyNoLicensesView is not in this list. The field is readonly, but the list itself can
        /// still be changed.
        /// </summary>
        private readonly List<string> _applicationTabsList = new List<string>
            {
                TabKeyUsers,
                TabKeySessions,
                TabKeyUnattendedEndpoints,
                TabKeySettings,
                
                TabKeySummary,
                TabKeyCentralServerSummary,
                TabKeyCentralServerUsers,
                TabKeyCentralServerSessions,
                TabKeyCentralServerSettings,

                TabKeyGlobalHostList,

                TabKeyOTIProxySummary,
                TabKeyOTIProxySessions,
                TabKeyOTIProxySettings
            };

        /// <summary>
        /// The banner stack is only created late in the constructor, after the timers have started.
        /// </summary>
        private Stack<UserControl> activeBanners;
        private ExtendedAdSyncNoticeBar activeAdBanner;
        private AutoApproveNoticeBar autoApproveBanner;
        /// <summary>
        /// Copied from the constructor argument and also handed to globalHostListControl, so both
        /// observe the same cancellation source.
        /// </summary>
        private CancellationToken cancellationToken;

        /// <summary>
        /// Period in seconds, read from config or defaulted to 30. It is multiplied by 1000 into an
        /// int, so values above 2,147,483 seconds do not fit the millisecond due time.
        /// </summary>
        private int LicenseCheckPeriod;
        
        /// <summary>
        /// Both flags start false, because no field initializer or constructor step sets them.
        /// </summary>
        private bool hasCentralServerLicenseViolationAlreadyDisplayed;

        private bool hasMobileGatewayLicenseViolationAlreadyDisplayed;

        #endregion

        /// <summary>
        /// Created in the constructor and added to the form's Controls, so it lives and is disposed
        /// along with the form. Its ClipboardChanged event is routed to ClipboardChanged.
        /// </summary>
        private ClipboardMonitor clipboardMonitor;

        #region Instances

        /// <summary>
        /// Static handle to the most recently constructed form. A second MainForm would replace it.
        /// </summary>
        public static MainForm Instance { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Order matters here. InitializeComponent must run before AttachEvents and before any
        /// control field is used, and the timers start only after the status bar has been filled.
        /// The version check can kill the process before the timers or banners are created.
        /// </summary>
        public MainForm(CancellationToken cancellationToken)
        {
            // Set first, so the static handle already points at this form while the rest of
            // construction runs.
            MainForm.Instance = this;

            InitializeComponent();

            AttachEvents();

            InfragisticCustomResourceManager.ApplySupportDialogsCustomResources();
            InfragisticCustomResourceManager.ApplyGridCustomResources();
            
            // Gives the host list control the main toolbars manager and the key of its popup menu
            // tool, so the popup menu keys above apply to the host list.
            this.globalHostListControl.SetContextMenuUltra(this.ultraMainToolbarsManager, "globalHostsMenuTool");

            // The monitor must be in the form's control tree for its events to fire with the form.
            // Clipboard changes then reach ClipboardChanged.
            this.clipboardMonitor = new ClipboardMonitor();
            this.Controls.Add(this.clipboardMonitor);
            this.clipboardMonitor.ClipboardChanged += ClipboardChanged;

            const string appSettingLicenseRefreshKey = "LicenseRefreshPeriod";

            // TryReadAppSetting writes straight into the field. On failure the value is replaced
            // with 30 and a warning is logged. A successful read of 0 would make the first license
            // check fire at once.
            if (!TelneLor.Server.Common.Configuration.ConfigurationFileSettingsHelper.TryReadAppSetting(appSettingLicenseRefreshKey, out this.LicenseCheckPeriod))
            {
                // With the default of 30, the license timer's first due time is 30 * 1000 = 30000
                // ms.
                this.LicenseCheckPeriod = 30; // Default val [s]
                _log.WarnFormat("Error retrieving {0} setting from app.config. Default value of [{1}s] will be used.", appSettingLicenseRefreshKey, this.LicenseCheckPeriod);
            }

            this.cancellationToken = cancellationToken;
            this.globalHostListControl.CancellationToken = cancellationToken;

            // A license violation reported through AppExceptionHandler runs the same handler as
            // the license timer, so a check can run right away rather than waiting for the timer.
            AppExceptionHandler.OnLicenseViolation += new AppExceptionHandler.LicenseNotFoundDelegate(TimerLicenseCheckTick);

            // The embedded style resource is wrapped in a stream only for loading. The using block
            // disposes it once StyleManager.Load has read it.
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Properties.Resources.Office2010Blue))
            {
                Infragistics.Win.AppStyling.StyleManager.Load(ms);
            }
            // Assigned as the tab control's Infragistics DrawFilter, which lets it take part in
            // drawing the tab control's UI elements.
            Utils.NoFocusRect transparentFilter = new Utils.NoFocusRect();
            ultraTabControlGatewayManagement.DrawFilter = transparentFilter;


            try
            {
                var consoleVersion = Assembly.GetExecutingAssembly().GetName().Version;
                var serviceVersion = ((ServerIdentity)Csla.ApplicationContext.User.Identity).HostVersion;

                _log.InfoFormat("Checking versions numbers Console [{0}], Gateway [{1}]", consoleVersion, serviceVersion);

                if (consoleVersion != serviceVersion)
                {
                    _log.ErrorFormat("The Administration console version {0} and the Gateway service version {1} does not match. Exitting.", consoleVersion, serviceVersion);
                    // The resource string is formatted with the console version as argument 0 and
                    // the service version as argument 1.
                    string errorMessage = string.Format(Properties.Resources.DWGUICODE_OK0_9, consoleVersion, serviceVersion);
                    ShowErrorDialog(errorMessage);

                    // Kill ends the process at once after the modal error dialog is closed.
                    // FormClosing and any later constructor code do not run.
                    Process.GetCurrentProcess().Kill();
                }

                _log.InfoFormat("Running in {0}administrator mode.", Utils.IsAdminMode ? "" : "non ");
            }
            catch (Exception ex)
            {
                // Any exception in the check, for example an identity that is not a
                // ServerIdentity, is shown with a Continue action, and construction goes on.
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }


            ultraStatusBar.Panels[StatusBarKey_Server].Text = ((ServerIdentity)Csla.ApplicationContext.User.Identity).HostName;
            ultraStatusBar.Panels[StatusBarKey_User].Text = ((ServerIdentity)Csla.ApplicationContext.User.Identity).LoginName;
            // Chooses between two resource texts based on Utils.IsAdminMode, the same flag logged
            // just above.
            ultraStatusBar.Panels[StatusBarKey_Permission].Text = Utils.IsAdminMode ? Properties.Resources.DWGUICODE_OK0_11 : Properties.Resources.DWGUICODE_OK0_12;

            // Each timer's due time equals its period, so the first tick comes one full interval
            // after construction: 2 minutes for AD banners, 10 for banners, 1 for the user. The
            // license timer has an infinite period, so it fires only once, after
            // LicenseCheckPeriod seconds, unless something reschedules it.
            _refreshAdNotificationBannersTimer = new System.Threading.Timer(TimerRefreshAdNotificationBannerTick, null, MainForm.RefreshAdNotificationBannersInterval, MainForm.RefreshAdNotificationBannersInterval);
            _refreshNotificationBannersTimer = new System.Threading.Timer(TimerRefreshNotificationBannersTick, null, MainForm.RefreshNotificationBannersInterval, MainForm.RefreshNotificationBannersInterval);
            _refreshAuthenticatedUserTimer = new System.Threading.Timer(TimerRefreshAuthenticatedUserTick, null, MainForm.RefreshAuthenticatedUserInterval, MainForm.RefreshAuthenticatedUserInterval);
            _licenseCheckTimer = new System.Threading.Timer(TimerLicenseCheckTick, null, this.LicenseCheckPeriod * 1000, Timeout.Infinite);
                

            SetupToolbarToolsStrategy();

            // The banner stack is created here, after the timers. Their earliest tick is 60
            // seconds away, long after the constructor has finished.
            this.activeBanners = new Stack<UserControl>();
            // Both banner panels are placed into the main panel's client area, the AD banner panel
            // first.
            ultraPanelMain.ClientArea.Controls.Add(adBannersTableLayoutPanel);
            ultraPanelMain.ClientArea.Controls.Add(bannersTableLayoutPanel);

            // The auto-approve banner comes from a static factory and is then refreshed once, so
            // its state is set before the form is shown.
            this.autoApproveBanner = AutoApproveNoticeBar.GetBanner();
            RefreshAutoApproveBanner();

            // Configures the host list tree last, after the cancellation token and popup menu have
            // been handed to globalHostListControl.
            globalHostListControl.ConfigureHostListTree();
        }

        /// <summary>
        /// Subscribes form handlers to the events of the form and its child controls. Many child
        /// events carry CancelEventArgs, so a handler can cancel an edit, add, delete, refresh,
        /// terminate or details action before the control runs it. This must be called once only: a
        /// second call would subscribe every handler again, and each event would then run its
        /// handler twice.
        /// </summary>
        private void AttachEvents()
        {
            this.centralServerSummaryControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tilePanelCentralServerSummary_KeyDown);
            this.ultraMainToolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraMainToolbarsManager_ToolClick);
            this.bannersTableLayoutPanel.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.bannersTableLayoutPanel_ControlRemoved);
            // Load, Shown and FormClosing are subscribed here in code, so these handlers depend on
            // AttachEvents having run.
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            // Host list events feed toolbar state back to the form: icon state, delete
            // availability, and key presses in the list view and the tree.
            this.globalHostListControl.UpdateToolbarIconsState += new System.EventHandler(this.globalHostListControl_UpdateToolbarIconsState);
            this.globalHostListControl.GlobalHostsDeleteStateChanged += new System.EventHandler<ValueEventArgs<bool>>(this.globalHostListControl_GlobalHostsDeleteStateChanged);
            this.globalHostListControl.GlobalHostsListView_KeyDown += new System.EventHandler<KeyEventArgs>(this.globalHostListControl_GlobalHostsListView_KeyDown);
            this.globalHostListControl.GlobalHostsUltraTree_KeyDown += new System.EventHandler<KeyEventArgs>(this.globalHostListControl_GlobalHostsUltraTree_KeyDown);
            this.gatewaySummaryPageControl.RefreshSummaryPageInvoked += new System.EventHandler(this.GatewaySummaryPageControl_RefreshSummaryPageInvoked);
            // Activating a node in the navigation tree and changes to license banners are reported
            // to the form through these subscriptions.
            this.navigationTreeViewControl.TreeView_NodeAfterActivate += new System.EventHandler<Infragistics.Win.UltraWinTree.NodeEventArgs>(this.navigationTreeViewControl_TreeView_NodeAfterActivate);
            this.navigationTreeViewControl.ToolbarIconsStateChanged += new System.EventHandler<ValueEventArgs<string>>(this.navigationTreeViewControl_ToolbarIconsStateChanged);
            this.navigationTreeViewControl.LicenseNotificationBannersChanged += new System.EventHandler(this.navigationTreeViewControl_LicenseNotificationBannersChanged);
            // The gateway and central server user controls raise the same set of events, each
            // routed to its own handler pair.
            this.gatewayUsersControl.ToolbarIconsStateChanged += new System.EventHandler(this.gatewayUsersControl1_ToolbarIconsStateChanged);
            this.gatewayUsersControl.CurrentIdentityChanged += new System.EventHandler<ValueEventArgs<string>>(this.gatewayUsersControl1_CurrentIdentityChanged);
            this.gatewayUsersControl.BeforeEditSelectedUser += new System.EventHandler<CancelEventArgs>(this.gatewayUsersControl1_BeforeEditSelectedUser);
            this.gatewayUsersControl.BeforeAddNewUser += new System.EventHandler<CancelEventArgs>(this.gatewayUsersControl1_BeforeAddNewUser);
            this.gatewayUsersControl.BeforeDeleteUser += new System.EventHandler<CancelEventArgs>(this.gatewayUsersControl1_BeforeDeleteUser);
            this.gatewayUsersControl.BeforeRefreshUser += new System.EventHandler<CancelEventArgs>(this.gatewayUsersControl1_BeforeRefreshUser);
            this.centralServerUsersControl.ToolbarIconsStateChanged += new System.EventHandler(this.centralServerUsersControl_ToolbarIconsStateChanged);
            this.centralServerUsersControl.CurrentIdentityChanged += new System.EventHandler<ValueEventArgs<string>>(this.centralServerUsersControl_CurrentIdentityChanged);
            this.centralServerUsersControl.BeforeEditSelectedUser += new System.EventHandler<CancelEventArgs>(this.centralServerUsersControl_BeforeEditSelectedUser);
            this.centralServerUsersControl.BeforeAddNewUser += new System.EventHandler<CancelEventArgs>(this.centralServerUsersControl_BeforeAddNewUser);
            this.centralServerUsersControl.BeforeDeleteUser += new System.EventHandler<CancelEventArgs>(this.centralServerUsersControl_BeforeDeleteUser);
            this.centralServerUsersControl.BeforeRefreshUser += new System.EventHandler<CancelEventArgs>(this.centralServerUsersControl_BeforeRefreshUser);
            // Session controls for the gateway, central server and proxy share refresh and
            // terminate events. Only the gateway control also raises the two session details
            // events.
            this.gatewaySessionsControl.ToolbarIconsStateChanged += new System.EventHandler(this.gatewaySessionsControl_ToolbarIconsStateChanged);
            this.gatewaySessionsControl.BeforeShowSelectedSessionDetails += new System.EventHandler<CancelEventArgs>(this.gatewaySessionsControl_BeforeShowSelectedSessionDetails);
            this.gatewaySessionsControl.BeforeShowGatewaySessionDetails += new System.EventHandler<CancelEventArgs>(this.gatewaySessionsControl_BeforeShowGatewaySessionDetails);
            this.gatewaySessionsControl.BeforeTerminateSelectedSession += new System.EventHandler<CancelEventArgs>(this.gatewaySessionsControl_BeforeTerminateSelectedSession);
            this.gatewaySessionsControl.BeforeRefreshSessionDetails += new System.EventHandler<CancelEventArgs>(this.gatewaySessionsControl_BeforeRefreshSessionDetails);
            this.centralServerSessionsControl.ToolbarIconsStateChanged += new System.EventHandler(this.centralServerSessionsControl_ToolbarIconsStateChanged);
            this.centralServerSessionsControl.BeforeRefreshSessionDetails += new System.EventHandler<CancelEventArgs>(this.centralServerSessionsControl_BeforeRefreshSessionDetails);
            this.centralServerSessionsControl.BeforeTerminateSelectedSession += new System.EventHandler<CancelEventArgs>(this.centralServerSessionsControl_BeforeTerminateSelectedSession);
            this.otiProxySessionsControl.ToolbarIconsStateChanged += new System.EventHandler(this.otiProxySessionsControl1_ToolbarIconsStateChanged);
            this.otiProxySessionsControl.BeforeRefreshSessionDetails += new System.EventHandler<CancelEventArgs>(this.otiProxySessionsControl1_BeforeRefreshSessionDetails);
            this.otiProxySessionsControl.BeforeTerminateSelectedSession += new System.EventHandler<CancelEventArgs>(this.otiProxySessionsControl1_BeforeTerminateSelectedSession);
            // The settings controls of all three roles raise the same three events: icon state,
            // edit and refresh.
            this.gatewaySettingsControl.ToolbarIconsStateChanged += new System.EventHandler(this.gatewaySettingsControl_ToolbarIconsStateChanged);
            this.gatewaySettingsControl.BeforeEditSettings += new System.EventHandler<CancelEventArgs>(this.gatewaySettingsControl_BeforeEditSettings);
            this.gatewaySettingsControl.BeforeRefreshSettings += new System.EventHandler<CancelEventArgs>(this.gatewaySettingsControl_BeforeRefreshSettings);
            this.centralServerSettingsControl.ToolbarIconsStateChanged += new System.EventHandler(this.centralServerSettingsControl_ToolbarIconsStateChanged);
            this.centralServerSettingsControl.BeforeEditSettings += new System.EventHandler<CancelEventArgs>(this.centralServerSettingsControl_BeforeEditSettings);
            this.centralServerSettingsControl.BeforeRefreshSettings += new System.EventHandler<CancelEventArgs>(this.centralServerSettingsControl_BeforeRefreshSettings);
            this.otiProxySettingsControl.ToolbarIconsStateChanged += new System.EventHandler(this.otiProxySettingsControl_ToolbarIconsStateChanged);
            this.otiProxySettingsControl.BeforeEditSettings += new System.EventHandler<CancelEventArgs>(this.otiProxySettingsControl_BeforeEditSettings);
            this.otiProxySettingsControl.BeforeRefreshSettings += new System.EventHandler<CancelEventArgs>(this.otiProxySettingsControl_BeforeRefreshSettings);
            this.otiProxySummaryControl.BeforeRefreshSummary += new System.EventHandler<CancelEventArgs>(this.otiProxySummaryControl_BeforeRefreshSummary);
            // The unattended endpoints control only reports toolbar icon state, with no cancelable
            // events.
            this.unattendedEndpointsUserControl.ToolbarIconsStateChanged += new System.EventHandler(this.unattendedEndpointsUserControl_ToolbarIconsStateChanged);

        }

        #endregion
    }
}
