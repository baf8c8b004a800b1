/*
 * A WinForms user control that shows six gateway figures in a three-by-two grid of tiles, each
 * tile holding a picture and a label. RefreshTabSummary reads sessions, users, the gateway
 * license, traffic totals and server state, and writes them into the labels. If any step throws,
 * every label is replaced with fallback or error text. The control never refreshes itself: its
 * labels keep their designer text until the host calls RefreshTabSummary, usually in response to
 * RefreshSummaryPageInvoked. That event is raised when F5 is pressed on the tile panel, which the
 * host focuses through SetPanelFocus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.AdminConsole.Properties;

namespace TelneLor.Server.AdminConsole.RoleMobileGateway
{
	public class GatewaySummaryPageControl : UserControl
	{
        #region private members
        /// <summary>
        /// A single logger shared by every instance; here it only records that a refresh has
        /// started.
        /// </summary>
        private static  readonly ISWLogger _log = new SWLogger();
        #endregion private members

		#region events

        /// <summary>
        /// Raised only by the F5 handler, with this control as sender and EventArgs.Empty, so
        /// subscribers get no data beyond the source.
        /// </summary>
        public event EventHandler RefreshSummaryPageInvoked;

		#endregion events

        #region constructors

		/// <summary>
		/// InitializeComponent must run first, because AttachEvents subscribes to TilePanelSummary;
		/// in the other order that field would still be null and the subscription would throw.
		/// </summary>
		public GatewaySummaryPageControl()
		{
			InitializeComponent();
            AttachEvents();
		}

		#endregion constructors

		#region events
        private void AttachEvents()
        {
            // F5 is only seen while the tile panel has focus; SetPanelFocus gives it focus.
            this.TilePanelSummary.KeyDown += TilePanelSummary_KeyDown;
        }

        #endregion events

        #region private functions

        /// <summary>
        /// Keys other than F5 fall through untouched, and e.Handled is never set, so F5 still goes
        /// on to normal key processing after subscribers run.
        /// </summary>
        private void TilePanelSummary_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F5:
                    // With no subscriber, F5 does nothing; the host performs the actual refresh.
                    if (this.RefreshSummaryPageInvoked != null)
                    {
                        // Subscribers run synchronously inside the KeyDown handler, so an
                        // exception they throw escapes this handler.
                        this.RefreshSummaryPageInvoked(this, EventArgs.Empty);
                    }
                    break;
            }
        }

		#endregion

		#region public functions

		/// <summary>
		/// Fills all six summary fields in one pass.
		/// </summary>
		public void RefreshTabSummary()
		{
			//
			// Although call to shared expression into one static may seem more
			// efficient, separate calls better safeguards against tainting the 
			// resource string in this routine.
			//
            _log.InfoFormat("Refreshing summary view.");
            // Read once into a local so that the try block and the catch block write the same
            // fallback text into every label.
            string CODE_000 = Properties.Resources.DWGUICODE_OK0_49;
			try
			{
				// Both the session count and the connected-client count come from this one list.
				// For example, five sessions with three non-empty addresses show 5 and 3.
				SessionList sessionList = SessionList.GetSessions();
				this.labelSummaryActiveSessionsCount.Text = 
				    sessionList.Count.ToString(System.Globalization.CultureInfo.CurrentCulture);
                int connectedMobileClients = 0;
                // A session counts as a connected mobile client only when it has a non-empty
                // client address, so this count never exceeds the active session count.
                foreach (Session session in sessionList)
                {
                    if (!String.IsNullOrEmpty(session.MobileClientIpAddress))
                    {
                        connectedMobileClients++;
                    }
                }
                this.labelSummaryConnectedMobileClients.Text = 
				    connectedMobileClients.ToString(System.Globalization.CultureInfo.CurrentCulture);
                int userCount = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.AllUsers);
                this.labelSummaryUsersCount.Text = 
				    userCount.ToString(System.Globalization.CultureInfo.CurrentCulture);
				// Throws when no gateway license exists; the catch block then replaces every
				// field, including the counts set above.
				TelneLor.Server.RoleMobileGateway.BusinessObjects.License license = MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();
                // A null license would throw here and land in the catch block, like any other
                // failure in this pass.
                LicenseInformation licenseInfo = license.LicenseInformation;
                // Missing license information shows the fallback text instead of zero seats.
                if (licenseInfo != null)
                {
                    this.labelSummaryLicenseSeatsCont.Text = 
                        licenseInfo.MaxEnabledUsers.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
                else
                {
                    this.labelSummaryLicenseSeatsCont.Text = CODE_000;
                }
				Summary summary = Summary.GetSummary();
				// The total is a 64-bit value, so it reaches the formatter without narrowing even
				// when it passes the int range.
				Int64 bytesCount = summary.TotalBytesSentReceived;
				this.labelSummaryTotalBytes.Text = Utils.FormatTransmissionValue(bytesCount, false);
                ServerInformation server = ServerInformation.GetServerInformation();
                // A stopped gateway shows the shared fallback text rather than a distinct stopped
                // label.
                this.labelSummaryGatewayStatus.Text = server.IsRunning ? Properties.Resources.DWGUICODE_OK0_50 : CODE_000;
			}
            catch (Exception ex)
			{
				// Only the status field gets its own error text, so it is the one place the admin
				// can tell a failure from a stopped gateway.
				this.labelSummaryGatewayStatus.Text = Properties.Resources.DWGUICODE_OK0_110;
                // Every other field shows the same fallback text used for missing license data and
                // a stopped gateway, so an error overwrites values already filled earlier in this
                // pass.
                this.labelSummaryActiveSessionsCount.Text = CODE_000;
			    this.labelSummaryConnectedMobileClients.Text = CODE_000;
                this.labelSummaryLicenseSeatsCont.Text = CODE_000;
                this.labelSummaryTotalBytes.Text = CODE_000;
                this.labelSummaryUsersCount.Text = CODE_000;
                // Continue leaves the page open after the dialog so the admin can retry with F5.
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
			}
		}

        /// <summary>
        /// The host calls this once the page is visible, so F5 reaches the panel's KeyDown handler.
        /// Control.Focus returns false when focus cannot be taken, and that result is ignored here.
        /// </summary>
        public void SetPanelFocus()
        {
            this.TilePanelSummary.Focus();
        }

		#endregion

        #region designer

        /// <summary>
        /// Released in Dispose only when it is not null.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// The panel lays out its six tiles at fixed column-row positions, from (0,0) to (2,1).
        /// Each tile has AllowMoving off, so that order stays as set.
        /// </summary>
        private UltraTilePanel TilePanelSummary;
        private UltraTile TileGatewayStatus;
        private SplitContainer splitContainer2;
        private PictureBox picGatewayStatus;
        private Label labelSummaryGatewayStatus;
        private UltraTile TileActiveSessions;
        private SplitContainer splitContainer4;
        private PictureBox picActiveSessionCount;
        private Label labelSummaryActiveSessionsCount;
        private UltraTile TileMaintenanceExpiration;
        private SplitContainer splitContainer5;
        private PictureBox picMobileClients;
        private Label labelSummaryConnectedMobileClients;
        private UltraTile TileUsersCount;
        private SplitContainer splitContainer6;
        private PictureBox picUsersCount;
        private Label labelSummaryUsersCount;
        private UltraTile TileLicensedUsersCount;
        private SplitContainer splitContainer7;
        private PictureBox picSeatsCount;
        private Label labelSummaryLicenseSeatsCont;
        private UltraTile TileLicenseSeatsCount;
        private SplitContainer splitContainer3;
        private PictureBox picBytesSendRecieved;
        private Label labelSummaryTotalBytes;

        /// <summary>
        /// When disposing is false, only the base class cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every tile follows one pattern: a SplitContainer with the picture in Panel1 and the
        /// label in Panel2. Panel2 is fixed, so the label keeps its size when the tile resizes. All
        /// controls are suspended before properties are set and resumed with ResumeLayout(false) at
        /// the end, so no intermediate layout runs. Text, fonts and sizes come from the resource
        /// file through ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GatewaySummaryPageControl));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            this.TilePanelSummary = new UltraTilePanel();
            this.TileGatewayStatus = new UltraTile();
            this.splitContainer2 = new SplitContainer();
            this.picGatewayStatus = new PictureBox();
            this.labelSummaryGatewayStatus = new Label();
            this.TileActiveSessions = new UltraTile();
            this.splitContainer4 = new SplitContainer();
            this.picActiveSessionCount = new PictureBox();
            this.labelSummaryActiveSessionsCount = new Label();
            this.TileMaintenanceExpiration = new UltraTile();
            this.splitContainer5 = new SplitContainer();
            this.picMobileClients = new PictureBox();
            this.labelSummaryConnectedMobileClients = new Label();
            this.TileUsersCount = new UltraTile();
            this.splitContainer6 = new SplitContainer();
            this.picUsersCount = new PictureBox();
            this.labelSummaryUsersCount = new Label();
            this.TileLicensedUsersCount = new UltraTile();
            this.splitContainer7 = new SplitContainer();
            this.picSeatsCount = new PictureBox();
            this.labelSummaryLicenseSeatsCont = new Label();
            this.TileLicenseSeatsCount = new UltraTile();
            this.splitContainer3 = new SplitContainer();
            this.picBytesSendRecieved = new PictureBox();
            this.labelSummaryTotalBytes = new Label();
            ((ISupportInitialize)(this.TilePanelSummary)).BeginInit();
            this.TilePanelSummary.SuspendLayout();
            this.TileGatewayStatus.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((ISupportInitialize)(this.picGatewayStatus)).BeginInit();
            this.TileActiveSessions.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer4)).BeginInit();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            ((ISupportInitialize)(this.picActiveSessionCount)).BeginInit();
            this.TileMaintenanceExpiration.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer5)).BeginInit();
            this.splitContainer5.Panel1.SuspendLayout();
            this.splitContainer5.Panel2.SuspendLayout();
            this.splitContainer5.SuspendLayout();
            ((ISupportInitialize)(this.picMobileClients)).BeginInit();
            this.TileUsersCount.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer6)).BeginInit();
            this.splitContainer6.Panel1.SuspendLayout();
            this.splitContainer6.Panel2.SuspendLayout();
            this.splitContainer6.SuspendLayout();
            ((ISupportInitialize)(this.picUsersCount)).BeginInit();
            this.TileLicensedUsersCount.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer7)).BeginInit();
            this.splitContainer7.Panel1.SuspendLayout();
            this.splitContainer7.Panel2.SuspendLayout();
            this.splitContainer7.SuspendLayout();
            ((ISupportInitialize)(this.picSeatsCount)).BeginInit();
            this.TileLicenseSeatsCount.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((ISupportInitialize)(this.picBytesSendRecieved)).BeginInit();
            this.SuspendLayout();
            // 
            // TilePanelSummary
            // 
            appearance1.BorderColor = Color.FromArgb(132, 157, 189);
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.TilePanelSummary.Appearance = appearance1;
            this.TilePanelSummary.BorderStyle = UIElementBorderStyle.Solid;
            resources.ApplyResources(this.TilePanelSummary, "TilePanelSummary");
            this.TilePanelSummary.MaximumVisibleLargeTiles = 1;
            this.TilePanelSummary.MinimumTileSize = new Size(0, 167);
            this.TilePanelSummary.Name = "TilePanelSummary";
            this.TilePanelSummary.NormalModeDimensions = new Size(3, 2);
            this.TilePanelSummary.Tiles.Add(this.TileGatewayStatus);
            this.TilePanelSummary.Tiles.Add(this.TileActiveSessions);
            this.TilePanelSummary.Tiles.Add(this.TileMaintenanceExpiration);
            this.TilePanelSummary.Tiles.Add(this.TileUsersCount);
            this.TilePanelSummary.Tiles.Add(this.TileLicensedUsersCount);
            this.TilePanelSummary.Tiles.Add(this.TileLicenseSeatsCount);
            this.TilePanelSummary.UseOsThemes = DefaultableBoolean.False;
            // 
            // TileGatewayStatus
            // 
            this.TileGatewayStatus.AllowMoving = false;
            resources.ApplyResources(this.TileGatewayStatus, "TileGatewayStatus");
            this.TileGatewayStatus.Control = this.splitContainer2;
            this.TileGatewayStatus.Controls.Add(this.splitContainer2);
            this.TileGatewayStatus.Name = "TileGatewayStatus";
            this.TileGatewayStatus.PositionInNormalMode = new Point(0, 0);
            this.TileGatewayStatus.Settings.BorderStyle = (UIElementBorderStyle)16;
            resources.ApplyResources(appearance2, "appearance2");
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            appearance2.ForceApplyResources = "|FontData";
            this.TileGatewayStatus.Settings.HeaderAppearance = appearance2;
            this.TileGatewayStatus.Settings.HeaderExtent = 25;
            this.TileGatewayStatus.Settings.ShowCloseButton = DefaultableBoolean.False;
            this.TileGatewayStatus.Settings.ShowStateChangeButton = DefaultableBoolean.False;
            this.TileGatewayStatus.Settings.ShowTileShadow = DefaultableBoolean.False;
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.FixedPanel = FixedPanel.Panel2;
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.picGatewayStatus);
            this.splitContainer2.Panel2.Controls.Add(this.labelSummaryGatewayStatus);
            // 
            // picGatewayStatus
            // 
            this.picGatewayStatus.BackgroundImage = Properties.Resources.Summary_Gateway_status;
            resources.ApplyResources(this.picGatewayStatus, "picGatewayStatus");
            this.picGatewayStatus.Name = "picGatewayStatus";
            this.picGatewayStatus.TabStop = false;
            // 
            // labelSummaryGatewayStatus
            // 
            resources.ApplyResources(this.labelSummaryGatewayStatus, "labelSummaryGatewayStatus");
            this.labelSummaryGatewayStatus.ForeColor = Color.DimGray;
            this.labelSummaryGatewayStatus.Name = "labelSummaryGatewayStatus";
            // 
            // TileActiveSessions
            // 
            this.TileActiveSessions.AllowMoving = false;
            resources.ApplyResources(this.TileActiveSessions, "TileActiveSessions");
            this.TileActiveSessions.Control = this.splitContainer4;
            this.TileActiveSessions.Controls.Add(this.splitContainer4);
            this.TileActiveSessions.Name = "TileActiveSessions";
            this.TileActiveSessions.PositionInNormalMode = new Point(1, 0);
            this.TileActiveSessions.Settings.BorderStyle = (UIElementBorderStyle)16;
            resources.ApplyResources(appearance3, "appearance3");
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            appearance3.ForceApplyResources = "|FontData";
            this.TileActiveSessions.Settings.HeaderAppearance = appearance3;
            this.TileActiveSessions.Settings.HeaderExtent = 25;
            this.TileActiveSessions.Settings.ShowCloseButton = DefaultableBoolean.False;
            this.TileActiveSessions.Settings.ShowStateChangeButton = DefaultableBoolean.False;
            this.TileActiveSessions.Settings.ShowTileShadow = DefaultableBoolean.False;
            // 
            // splitContainer4
            // 
            resources.ApplyResources(this.splitContainer4, "splitContainer4");
            this.splitContainer4.FixedPanel = FixedPanel.Panel2;
            this.splitContainer4.Name = "splitContainer4";
            this.splitContainer4.Panel1.Controls.Add(this.picActiveSessionCount);
            this.splitContainer4.Panel2.Controls.Add(this.labelSummaryActiveSessionsCount);
            // 
            // picActiveSessionCount
            // 
            this.picActiveSessionCount.BackgroundImage = Properties.Resources.Summary_Active_Sessions_Count;
            resources.ApplyResources(this.picActiveSessionCount, "picActiveSessionCount");
            this.picActiveSessionCount.Name = "picActiveSessionCount";
            this.picActiveSessionCount.TabStop = false;
            // 
            // labelSummaryActiveSessionsCount
            // 
            resources.ApplyResources(this.labelSummaryActiveSessionsCount, "labelSummaryActiveSessionsCount");
            this.labelSummaryActiveSessionsCount.ForeColor = Color.DimGray;
            this.labelSummaryActiveSessionsCount.Name = "labelSummaryActiveSessionsCount";
            // 
            // TileMaintenanceExpiration
            // 
            this.TileMaintenanceExpiration.AllowMoving = false;
            resources.ApplyResources(this.TileMaintenanceExpiration, "TileMaintenanceExpiration");
            this.TileMaintenanceExpiration.Control = this.splitContainer5;
            this.TileMaintenanceExpiration.Controls.Add(this.splitContainer5);
            this.TileMaintenanceExpiration.Name = "TileMaintenanceExpiration";
            this.TileMaintenanceExpiration.PositionInNormalMode = new Point(2, 0);
            this.TileMaintenanceExpiration.Settings.BorderStyle = (UIElementBorderStyle)16;
            resources.ApplyResources(appearance4, "appearance4");
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            appearance4.ForceApplyResources = "|FontData";
            this.TileMaintenanceExpiration.Settings.HeaderAppearance = appearance4;
            this.TileMaintenanceExpiration.Settings.HeaderExtent = 25;
            this.TileMaintenanceExpiration.Settings.ShowCloseButton = DefaultableBoolean.False;
            this.TileMaintenanceExpiration.Settings.ShowStateChangeButton = DefaultableBoolean.False;
            this.TileMaintenanceExpiration.Settings.ShowTileShadow = DefaultableBoolean.False;
            // 
            // splitContainer5
            // 
            resources.ApplyResources(this.splitContainer5, "splitContainer5");
            this.splitContainer5.FixedPanel = FixedPanel.Panel2;
            this.splitContainer5.Name = "splitContainer5";
            this.splitContainer5.Panel1.Controls.Add(this.picMobileClients);
            this.splitContainer5.Panel2.Controls.Add(this.labelSummaryConnectedMobileClients);
            // 
            // picMobileClients
            // 
            this.picMobileClients.BackgroundImage = Properties.Resources.Summary_Connected_Mobile_Clients;
            resources.ApplyResources(this.picMobileClients, "picMobileClients");
            this.picMobileClients.Name = "picMobileClients";
            this.picMobileClients.TabStop = false;
            // 
            // labelSummaryConnectedMobileClients
            // 
            resources.ApplyResources(this.labelSummaryConnectedMobileClients, "labelSummaryConnectedMobileClients");
            this.labelSummaryConnectedMobileClients.ForeColor = Color.DimGray;
            this.labelSummaryConnectedMobileClients.Name = "labelSummaryConnectedMobileClients";
            // 
            // TileUsersCount
            // 
            this.TileUsersCount.AllowMoving = false;
            resources.ApplyResources(this.TileUsersCount, "TileUsersCount");
            this.TileUsersCount.Control = this.splitContainer6;
            this.TileUsersCount.Controls.Add(this.splitContainer6);
            this.TileUsersCount.Name = "TileUsersCount";
            this.TileUsersCount.PositionInNormalMode = new Point(0, 1);
            this.TileUsersCount.Settings.BorderStyle = (UIElementBorderStyle)16;
            resources.ApplyResources(appearance5, "appearance5");
            resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
            appearance5.ForceApplyResources = "|FontData";
            this.TileUsersCount.Settings.HeaderAppearance = appearance5;
            this.TileUsersCount.Settings.HeaderExtent = 25;
            this.TileUsersCount.Settings.ShowCloseButton = DefaultableBoolean.False;
            this.TileUsersCount.Settings.ShowStateChangeButton = DefaultableBoolean.False;
            this.TileUsersCount.Settings.ShowTileShadow = DefaultableBoolean.False;
            // 
            // splitContainer6
            // 
            resources.ApplyResources(this.splitContainer6, "splitContainer6");
            this.splitContainer6.FixedPanel = FixedPanel.Panel2;
            this.splitContainer6.Name = "splitContainer6";
            this.splitContainer6.Panel1.Controls.Add(this.picUsersCount);
            this.splitContainer6.Panel2.Controls.Add(this.labelSummaryUsersCount);
            // 
            // picUsersCount
            // 
            this.picUsersCount.BackgroundImage = Properties.Resources.Summary_Users_Count;
            resources.ApplyResources(this.picUsersCount, "picUsersCount");
            this.picUsersCount.Name = "picUsersCount";
            this.picUsersCount.TabStop = false;
            // 
            // labelSummaryUsersCount
            // 
            resources.ApplyResources(this.labelSummaryUsersCount, "labelSummaryUsersCount");
            this.labelSummaryUsersCount.ForeColor = Color.DimGray;
            this.labelSummaryUsersCount.Name = "labelSummaryUsersCount";
            // 
            // TileLicensedUsersCount
            // 
            this.TileLicensedUsersCount.AllowMoving = false;
            resources.ApplyResources(this.TileLicensedUsersCount, "TileLicensedUsersCount");
            this.TileLicensedUsersCount.Control = this.splitContainer7;
            this.TileLicensedUsersCount.Controls.Add(this.splitContainer7);
            this.TileLicensedUsersCount.Name = "TileLicensedUsersCount";
            this.TileLicensedUsersCount.PositionInNormalMode = new Point(1, 1);
            this.TileLicensedUsersCount.Settings.BorderStyle = (UIElementBorderStyle)16;
            resources.ApplyResources(appearance6, "appearance6");
            resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
            appearance6.ForceApplyResources = "|FontData";
            this.TileLicensedUsersCount.Settings.HeaderAppearance = appearance6;
            this.TileLicensedUsersCount.Settings.HeaderExtent = 25;
            this.TileLicensedUsersCount.Settings.ShowCloseButton = DefaultableBoolean.False;
            this.TileLicensedUsersCount.Settings.ShowStateChangeButton = DefaultableBoolean.False;
            this.TileLicensedUsersCount.Settings.ShowTileShadow = DefaultableBoolean.False;
            // 
            // splitContainer7
            // 
            resources.ApplyResources(this.splitContainer7, "splitContainer7");
            this.splitContainer7.FixedPanel = FixedPanel.Panel2;
            this.splitContainer7.Name = "splitContainer7";
            this.splitContainer7.Panel1.Controls.Add(this.picSeatsCount);
            this.splitContainer7.Panel2.Controls.Add(this.labelSummaryLicenseSeatsCont);
            // 
            // picSeatsCount
            // 
            this.picSeatsCount.BackgroundImage = Properties.Resources.Summary_License_Seats_Count;
            resources.ApplyResources(this.picSeatsCount, "picSeatsCount");
            this.picSeatsCount.Name = "picSeatsCount";
            this.picSeatsCount.TabStop = false;
            // 
            // labelSummaryLicenseSeatsCont
            // 
            resources.ApplyResources(this.labelSummaryLicenseSeatsCont, "labelSummaryLicenseSeatsCont");
            this.labelSummaryLicenseSeatsCont.ForeColor = Color.DimGray;
            this.labelSummaryLicenseSeatsCont.Name = "labelSummaryLicenseSeatsCont";
            // 
            // TileLicenseSeatsCount
            // 
            this.TileLicenseSeatsCount.AllowMoving = false;
            resources.ApplyResources(this.TileLicenseSeatsCount, "TileLicenseSeatsCount");
            this.TileLicenseSeatsCount.Control = this.splitContainer3;
            this.TileLicenseSeatsCount.Controls.Add(this.splitContainer3);
            this.TileLicenseSeatsCount.Name = "TileLicenseSeatsCount";
            this.TileLicenseSeatsCount.PositionInNormalMode = new Point(2, 1);
            this.TileLicenseSeatsCount.Settings.BorderStyle = (UIElementBorderStyle)16;
            resources.ApplyResources(appearance7, "appearance7");
            resources.ApplyResources(appearance7.FontData, "appearance7.FontData");
            appearance7.ForceApplyResources = "|FontData";
            this.TileLicenseSeatsCount.Settings.HeaderAppearance = appearance7;
            this.TileLicenseSeatsCount.Settings.HeaderExtent = 25;
            this.TileLicenseSeatsCount.Settings.ShowCloseButton = DefaultableBoolean.False;
            this.TileLicenseSeatsCount.Settings.ShowStateChangeButton = DefaultableBoolean.False;
            this.TileLicenseSeatsCount.Settings.ShowTileShadow = DefaultableBoolean.False;
            // 
            // splitContainer3
            // 
            resources.ApplyResources(this.splitContainer3, "splitContainer3");
            this.splitContainer3.FixedPanel = FixedPanel.Panel2;
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Panel1.Controls.Add(this.picBytesSendRecieved);
            this.splitContainer3.Panel2.Controls.Add(this.labelSummaryTotalBytes);
            // 
            // picBytesSendRecieved
            // 
            this.picBytesSendRecieved.BackgroundImage = Properties.Resources.Summary_Total_Sent_Received;
            resources.ApplyResources(this.picBytesSendRecieved, "picBytesSendRecieved");
            this.picBytesSendRecieved.Name = "picBytesSendRecieved";
            this.picBytesSendRecieved.TabStop = false;
            // 
            // labelSummaryTotalBytes
            // 
            resources.ApplyResources(this.labelSummaryTotalBytes, "labelSummaryTotalBytes");
            this.labelSummaryTotalBytes.ForeColor = Color.DimGray;
            this.labelSummaryTotalBytes.Name = "labelSummaryTotalBytes";
            // 
            // GatewaySummaryPageControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.TilePanelSummary);
            this.Name = "GatewaySummaryPageControl";
            ((ISupportInitialize)(this.TilePanelSummary)).EndInit();
            this.TilePanelSummary.ResumeLayout(false);
            this.TileGatewayStatus.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((ISupportInitialize)(this.picGatewayStatus)).EndInit();
            this.TileActiveSessions.ResumeLayout(false);
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer4)).EndInit();
            this.splitContainer4.ResumeLayout(false);
            ((ISupportInitialize)(this.picActiveSessionCount)).EndInit();
            this.TileMaintenanceExpiration.ResumeLayout(false);
            this.splitContainer5.Panel1.ResumeLayout(false);
            this.splitContainer5.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer5)).EndInit();
            this.splitContainer5.ResumeLayout(false);
            ((ISupportInitialize)(this.picMobileClients)).EndInit();
            this.TileUsersCount.ResumeLayout(false);
            this.splitContainer6.Panel1.ResumeLayout(false);
            this.splitContainer6.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer6)).EndInit();
            this.splitContainer6.ResumeLayout(false);
            ((ISupportInitialize)(this.picUsersCount)).EndInit();
            this.TileLicensedUsersCount.ResumeLayout(false);
            this.splitContainer7.Panel1.ResumeLayout(false);
            this.splitContainer7.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer7)).EndInit();
            this.splitContainer7.ResumeLayout(false);
            ((ISupportInitialize)(this.picSeatsCount)).EndInit();
            this.TileLicenseSeatsCount.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            ((ISupportInitialize)(this.picBytesSendRecieved)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion designer
	}
}
