/*
 * Fills a six-tile dashboard of central server figures from one Summary object. The constructor
 * builds the layout, swaps designer text for resource strings, chains one binder per tile into a
 * single delegate and hooks Load to RefreshData. RefreshData checks the license, fetches a Summary
 * and passes it through the delegate chain. If any step fails, it runs the same chain with null,
 * so every tile falls back to its not-available text, and then shows an error dialog.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Csla;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public partial class CentralServerSummaryControl : UserControl
    {
        /// <summary>
        /// Text shown in a tile when no figure is available; the role status tile also uses it when
        /// the server reports that it is not running.
        /// </summary>
        private readonly string notAvailable = Resources.DWGUICODE_AS0_19;
        /// <summary>
        /// Multicast delegate holding every tile binder; one call passes the same Summary, or null,
        /// to each binder in registration order.
        /// </summary>
        private Action<Summary> bindingMethods;
        private static readonly ISWLogger log = new SWLogger();

        #region Construction

        public CentralServerSummaryControl()
        {
            // Must run first, because the two calls after it set properties on controls that it
            // creates.
            InitializeComponent();
            InitializeResources();
            RegisterBindingMethods();
            // Data is first fetched when the control loads; later refreshes come only from outside
            // callers of RefreshData.
            Load += CentralServerSummaryControl_Load;
        }

        #endregion

        #region Resource Initialization

        /// <summary>
        /// Replaces the designer's placeholder captions and titles with resource strings. Both
        /// status labels start with the same resource text until a bind overwrites them. The
        /// license seat titles set here are set again on every bind by BindLicenseSeatsCountTile.
        /// </summary>
        private void InitializeResources()
        {
            centralServerStatusTextLabel.Text = Resources.DWGUICODE_YO0_16;
            centralServerStatusUltraTile.Caption = Resources.DWGUICODE_YO0_6;

            connectedConsolesCountTwoCategoriesSummaryControl.FirstCategoryTitle = Resources.DWGUICODE_YO0_7;
            connectedConsolesCountTwoCategoriesSummaryControl.SecondCategoryTitle = Resources.DWGUICODE_YO0_8;
            connectedConsolesCountUltraTile.Caption = Resources.DWGUICODE_YO0_9;

            connectedUsersCountUltraTile.Caption = Resources.DWGUICODE_YO0_10;
            connectedUsersTwoCategoriesSummaryControl.FirstCategoryTitle = Resources.DWGUICODE_YO0_11;
            connectedUsersTwoCategoriesSummaryControl.SecondCategoryTitle = Resources.DWGUICODE_YO0_12;

            enabledUsersCountTwoCategoriesSummaryControl.FirstCategoryTitle = Resources.DWGUICODE_YO0_13;
            enabledUsersCountTwoCategoriesSummaryControl.SecondCategoryTitle = Resources.DWGUICODE_YO0_14;
            enabledUsersCountUltraTile.Caption = Resources.DWGUICODE_YO0_15;

            globalHostsCountStatusTextLabel.Text = Resources.DWGUICODE_YO0_16;
            globalHostsCountUltraTile.Caption = Resources.DWGUICODE_YO0_17;

            licenseSeatsCountTwoCategoriesSummaryControl.FirstCategoryTitle = Resources.DWGUICODE_YO0_18;
            licenseSeatsCountTwoCategoriesSummaryControl.SecondCategoryTitle = Resources.DWGUICODE_YO0_19;
            licenseSeatsCountUltraTile.Caption = Resources.DWGUICODE_YO0_20;
        }

        #endregion

        #region Event Handling

        private void CentralServerSummaryControl_Load(object sender, EventArgs e)
        {
            RefreshData();
        }

        #endregion

        #region Binding Methods Registration

        /// <summary>
        /// Registration order is the order the tiles are filled. If one binder throws, the binders
        /// after it do not run for that call, and RefreshData's fallback then rebinds every tile
        /// with null.
        /// </summary>
        private void RegisterBindingMethods()
        {
            // Role Status Tile
            bindingMethods += BindRoleStatusTile;

            // Connected Users Count Tile
            bindingMethods += BindConnectedUsersCountTile;
            // Connected Consoles Count Tile
            bindingMethods += BindConnectedConsolesCountTile;

            // Enabled Users Count Tile
            bindingMethods += BindEnabledUsersCountTile;

            // License Seats Count Tile
            bindingMethods += BindLicenseSeatsCountTile;

            // Hosts Count Tile
            bindingMethods += BindGlobalHostsCountTile;
        }

        private void Bind(Summary summary)
        {
            // Guards the call for an empty chain; after construction the chain always holds all
            // six binders.
            if (bindingMethods != null)
            {
                bindingMethods(summary);
            }
        }
        #endregion

        #region Binding

        private bool IsServerLocal()
        {
            bool localhost = false;
            Uri remoteHost = null;
            try
            {
                remoteHost = new Uri(Csla.ApplicationContext.DataPortalUrlString);
                var hostname = Dns.GetHostName();

                // 'localhost' and 'System.Net.Dns.GetHostName()' case-insensitive comparisons
                localhost = "localhost".Equals(remoteHost.Host, StringComparison.OrdinalIgnoreCase)
                            || hostname.Equals(remoteHost.Host, StringComparison.OrdinalIgnoreCase);

                if (!localhost)
                {
                    IPAddress ipAddress;
                    if (IPAddress.TryParse(remoteHost.Host, out ipAddress))
                    {
                        // IPv4 address
                        if (AddressFamily.InterNetwork == ipAddress.AddressFamily)
                        {
                            localhost = IPAddress.Loopback.Equals(ipAddress);
                        }
                        // IPv6 address
                        else if (AddressFamily.InterNetworkV6 == ipAddress.AddressFamily)
                        {
                            localhost = IPAddress.IPv6Loopback.Equals(ipAddress);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Cannot determine whether accessing DW Server in Central Role on the local computer.", ex);
            }
            return localhost;
        }

        /// <summary>
        /// With null, which RefreshData passes only after a failure, the status text depends on
        /// whether the server is local. With a Summary, the text comes from a separate
        /// ServerInformation query, and the Summary itself is not read.
        /// </summary>
        private void BindRoleStatusTile(Summary summary)
        {
            var statusText = string.Empty;
            if (summary == null)
            {
                var localhost = IsServerLocal();
                if (localhost)
                {
                    var statusValue = Resources.DWGUICODE_AS0_22;
                    statusText = statusValue;
                }
                else
                {
                    var statusValue = Resources.DWGUICODE_OK0_110;
                    statusText = statusValue;
                }
            }
            else
            {
                // The running state comes from this call rather than from the Summary, so it is a
                // second round trip to the server.
                var serverInformation = ServerInformation.GetServerInformation();

                var statusValue = serverInformation.IsRunning
                                        ? Resources.DWGUICODE_OK0_50
                                        : notAvailable;

                statusText = statusValue;
            }

            centralServerStatusTextLabel.Text = statusText;
        }

        private void BindConnectedUsersCountTile(Summary summary)
        {
            // A null summary shows the not-available text in both categories instead of counts.
            if (summary == null)
            {
                connectedUsersTwoCategoriesSummaryControl.FirstCategoryValue = notAvailable;
                connectedUsersTwoCategoriesSummaryControl.SecondCategoryValue = notAvailable;
                return;
            }

            // The first category shows the Drs count and the second the Mrc count, matching the
            // titles set in InitializeResources.
            connectedUsersTwoCategoriesSummaryControl.FirstCategoryValue = summary.ConnectedDrsUsersCount.ToString();
            connectedUsersTwoCategoriesSummaryControl.SecondCategoryValue = summary.ConnectedMrcUsersCount.ToString();
        }

        private void BindConnectedConsolesCountTile(Summary summary)
        {
            if (summary == null)
            {
                connectedConsolesCountTwoCategoriesSummaryControl.FirstCategoryValue = notAvailable;
                connectedConsolesCountTwoCategoriesSummaryControl.SecondCategoryValue = notAvailable;
                return;
            }

            connectedConsolesCountTwoCategoriesSummaryControl.FirstCategoryValue = summary.ConnectedDrsConsolesCount.ToString();
            connectedConsolesCountTwoCategoriesSummaryControl.SecondCategoryValue = summary.ConnectedMrcConsolesCount.ToString();
        }

        /// <summary>
        /// Counts come from the license summaries of each category, so DrsLicenseSummary and
        /// MrcLicenseSummary must be non-null whenever summary is not null.
        /// </summary>
        private void BindEnabledUsersCountTile(Summary summary)
        {
            if (summary == null)
            {
                enabledUsersCountTwoCategoriesSummaryControl.FirstCategoryValue = notAvailable;
                enabledUsersCountTwoCategoriesSummaryControl.SecondCategoryValue = notAvailable;
                return;
            }

            enabledUsersCountTwoCategoriesSummaryControl.FirstCategoryValue = summary.DrsLicenseSummary.EnabledUsersCount.ToString();
            enabledUsersCountTwoCategoriesSummaryControl.SecondCategoryValue = summary.MrcLicenseSummary.EnabledUsersCount.ToString();
        }

        /// <summary>
        /// Each category is decided on its own. It shows not-available when there is no summary or
        /// when that category's license summary reports IsAvailable false, so one category can show
        /// a count while the other does not.
        /// </summary>
        private void BindLicenseSeatsCountTile(Summary summary)
        {
            licenseSeatsCountTwoCategoriesSummaryControl.FirstCategoryTitle = Resources.DWGUICODE_AS0_13;
            if (summary == null || !summary.DrsLicenseSummary.IsAvailable)
            {
                licenseSeatsCountTwoCategoriesSummaryControl.FirstCategoryValue = notAvailable;
            }
            else
            {
                // LicenseSeatsCount.Value is read only after IsAvailable has been checked.
                licenseSeatsCountTwoCategoriesSummaryControl.FirstCategoryValue = summary.DrsLicenseSummary.LicenseSeatsCount.Value.ToString();
            }

            licenseSeatsCountTwoCategoriesSummaryControl.SecondCategoryTitle = Resources.DWGUICODE_AS0_14;
            if (summary == null || !summary.MrcLicenseSummary.IsAvailable)
            {
                licenseSeatsCountTwoCategoriesSummaryControl.SecondCategoryValue = notAvailable;
            }
            else
            {
                licenseSeatsCountTwoCategoriesSummaryControl.SecondCategoryValue = summary.MrcLicenseSummary.LicenseSeatsCount.Value.ToString();
            }
        }

        /// <summary>
        /// Writes the global host count as plain text, or the not-available text when summary is
        /// null.
        /// </summary>
        private void BindGlobalHostsCountTile(Summary summary)
        {
            string countText = string.Empty;
            if (summary == null)
            {
                countText = notAvailable;
            }
            else
            {
                countText = summary.GlobalHostsCount.ToString();
            }
            globalHostsCountStatusTextLabel.Text = countText;
        }

        public void RefreshData()
        {
            // Skips all data access while the control is hosted in the designer.
            if (DesignMode)
            {
                return;
            }

            try
            {
                // If this check throws, the summary is never fetched and control passes to the
                // catch block below.
                RoleHelper.GetLicenseOrThrowException();

                Summary summary = Summary.GetSummary();
                Bind(summary);
            }
            catch (Exception ex)
            {
                log.Error("Failed to databind Central Server Summary control to Summary object.", ex);

                try
                {
                    // Resets every tile to its not-available state. It has its own try so that a
                    // failure here is logged and the error dialog below is still shown.
                    Bind(null);
                }
                catch (Exception unableToDefaultEx)
                {
                    log.Error("Failed to populate Central Server Summary control with default values.", unableToDefaultEx);
                }

                // Reports the first exception, not the fallback failure. The Continue action
                // passes this handler's choice to keep the application running.
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }
        #endregion
    }
}
