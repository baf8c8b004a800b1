/*
 * Shows a four-tile summary of the proxy service and refreshes it from one server query.
 * RefreshTabOTIProxySummary raises BeforeRefreshSummary so that a subscriber can cancel, then
 * reads a snapshot from ServerInformation.GetServerInformation and writes it into two labels and
 * two two-value controls. Pressing F5 while the tile panel has focus runs the same refresh, and
 * SetPanelFocus gives the panel that focus. When the service is not running or the query throws,
 * every field falls back to one shared unknown text. The designer code lays the tiles out in a 2
 * by 2 grid and starts both two-value controls at N/A.
 */
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.RoleOTIProxy.BusinessObjects;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.AdminConsole.Properties;

namespace TelneLor.Server.AdminConsole.RoleOtiProxy
{
    /// <summary>
    /// Summary panel for the proxy service: running state, session count, online versus maximum
    /// remote hosts, and approved versus pending hosts.
    /// </summary>
    public class OtiProxySummaryControl : UserControl
    {
        public OtiProxySummaryControl()
        {
            InitializeComponent();

            // This must run after InitializeComponent, because the tile panel only exists once
            // that has run.
            AttchEvents();
        }

        /// <summary>
        /// Raised at the start of every refresh, whether it comes from F5 or from a direct call. A
        /// handler that sets Cancel to true stops the refresh before the server is queried.
        /// </summary>
        public event EventHandler<System.ComponentModel.CancelEventArgs> BeforeRefreshSummary;

        private void AttchEvents()
        {
            // F5 is handled only while the tile panel has keyboard focus. SetPanelFocus gives it
            // that focus.
            tilePanelOTIProxySummary.KeyDown += TilePanelOTIProxySummary_KeyDown;
        }

        /// <summary>
        /// Keys other than F5 are ignored, and Handled is left false for every key.
        /// </summary>
        private void TilePanelOTIProxySummary_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F5:
                    RefreshTabOTIProxySummary();
                    break;
            }
        }

        /// <summary>
        /// Handlers run in subscription order on the same args object, so a later handler sees the
        /// Cancel value set by an earlier one.
        /// </summary>
        private void OnBeforeRefreshSummary(CancelEventArgs args)
        {
            // The event is null when nothing is subscribed.
            if (BeforeRefreshSummary != null)
            {
                BeforeRefreshSummary(this, args);
            }
        }

        /// <summary>
        /// F5 refreshes only after the panel has focus, because KeyDown is attached to the tile
        /// panel alone.
        /// </summary>
        public void SetPanelFocus()
        {
            tilePanelOTIProxySummary.Focus();
        }

        /// <summary>
        /// This sets control text directly, so call it on the UI thread.
        /// </summary>
        public void RefreshTabOTIProxySummary()
        {
            // A fresh args object for each refresh keeps a cancel from an earlier refresh from
            // carrying over.
            var args = new CancelEventArgs();
            OnBeforeRefreshSummary(args);

            // A cancelled refresh leaves every field showing its previous value.
            if (args.Cancel)
            {
                return;
            }

            // One text is used for a missing count, a stopped service and a failed query.
            var unknown = Resources.DWGUICODE_OK0_49;
            try
            {
                // Every field shown comes from this one snapshot. Any exception thrown while
                // fetching it or reading its properties lands in the catch below.
                var sInfo = ServerInformation.GetServerInformation();
                if (sInfo.IsRunning)
                {
                    labelSummaryOTIProxyStatus.Text = Resources.DWGUICODE_OK0_50;
                    labelOtiSessionCount.Text = sInfo.OtiSessionCount.ToString();
                    // A count without a value is shown as unknown rather than as empty text.
                    ucOnlineRemoteHosts.FirstCategoryValue = sInfo.OnlineRemoteHosts.HasValue ? sInfo.OnlineRemoteHosts.ToString() : unknown;
                    ucOnlineRemoteHosts.SecondCategoryValue = sInfo.MaximumOnlineRemoteHosts.ToString();
                    ucRemoteHosts.FirstCategoryValue = sInfo.ApprovedRemoteHosts.HasValue ? sInfo.ApprovedRemoteHosts.ToString() : unknown;
                    ucRemoteHosts.SecondCategoryValue = sInfo.PendingRemoteHosts.HasValue ? sInfo.PendingRemoteHosts.ToString() : unknown;
                }
                else
                {
                    // Every field is reset so that numbers from an earlier refresh do not stay on
                    // screen.
                    labelSummaryOTIProxyStatus.Text = unknown;
                    labelOtiSessionCount.Text = unknown;
                    ucOnlineRemoteHosts.FirstCategoryValue = unknown;
                    ucOnlineRemoteHosts.SecondCategoryValue = unknown;
                    ucRemoteHosts.FirstCategoryValue = unknown;
                    ucRemoteHosts.SecondCategoryValue = unknown;
                }
            }
            catch (Exception ex)
            {
                // Fields are reset before the error dialog opens, so no stale numbers remain
                // behind it.
                labelSummaryOTIProxyStatus.Text = unknown;
                labelOtiSessionCount.Text = unknown;
                ucOnlineRemoteHosts.FirstCategoryValue = unknown;
                ucOnlineRemoteHosts.SecondCategoryValue = unknown;
                ucRemoteHosts.FirstCategoryValue = unknown;
                ucRemoteHosts.SecondCategoryValue = unknown;
                // The exception is reported here and not rethrown, so neither the F5 handler nor a
                // direct caller sees it.
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so this branch is skipped.
            // base.Dispose still disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OtiProxySummaryControl));
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            this.tilePanelOTIProxySummary = new Infragistics.Win.Misc.UltraTilePanel();
            this.ultraTile7 = new Infragistics.Win.Misc.UltraTile();
            this.splitContainer13 = new System.Windows.Forms.SplitContainer();
            this.pictureBox13 = new System.Windows.Forms.PictureBox();
            this.labelSummaryOTIProxyStatus = new System.Windows.Forms.Label();
            this.ultraTileOtiSessionCount = new Infragistics.Win.Misc.UltraTile();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.pictureBoxOtiSessionCount = new System.Windows.Forms.PictureBox();
            this.labelOtiSessionCount = new System.Windows.Forms.Label();
            this.ultraTileOnlineRemoteHosts = new Infragistics.Win.Misc.UltraTile();
            this.ucOnlineRemoteHosts = new TelneLor.Server.AdminConsole.RoleCentralServer.TwoCategoriesSummaryControl();
            this.ultraTileRemoteHosts = new Infragistics.Win.Misc.UltraTile();
            this.ucRemoteHosts = new TelneLor.Server.AdminConsole.RoleCentralServer.TwoCategoriesSummaryControl();
            ((System.ComponentModel.ISupportInitialize)(this.tilePanelOTIProxySummary)).BeginInit();
            this.tilePanelOTIProxySummary.SuspendLayout();
            this.ultraTile7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer13)).BeginInit();
            this.splitContainer13.Panel1.SuspendLayout();
            this.splitContainer13.Panel2.SuspendLayout();
            this.splitContainer13.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox13)).BeginInit();
            this.ultraTileOtiSessionCount.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxOtiSessionCount)).BeginInit();
            this.ultraTileOnlineRemoteHosts.SuspendLayout();
            this.ultraTileRemoteHosts.SuspendLayout();
            this.SuspendLayout();
            // 
            // Appearance17
            // 
            appearance17.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(132)))), ((int)(((byte)(157)))), ((int)(((byte)(189)))));
            resources.ApplyResources(appearance17.FontData, "appearance17.FontData");
            resources.ApplyResources(appearance17, "appearance17");
            appearance17.ForceApplyResources = "FontData|";
            // 
            // tilePanelOTIProxySummary
            // 
            this.tilePanelOTIProxySummary.Appearance = appearance17;
            this.tilePanelOTIProxySummary.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            resources.ApplyResources(this.tilePanelOTIProxySummary, "tilePanelOTIProxySummary");
            this.tilePanelOTIProxySummary.MaximumVisibleLargeTiles = 1;
            this.tilePanelOTIProxySummary.MinimumTileSize = new System.Drawing.Size(280, 200);
            this.tilePanelOTIProxySummary.Name = "tilePanelOTIProxySummary";
            this.tilePanelOTIProxySummary.NormalModeDimensions = new System.Drawing.Size(2, 2);
            this.tilePanelOTIProxySummary.Tiles.Add(this.ultraTile7);
            this.tilePanelOTIProxySummary.Tiles.Add(this.ultraTileOtiSessionCount);
            this.tilePanelOTIProxySummary.Tiles.Add(this.ultraTileOnlineRemoteHosts);
            this.tilePanelOTIProxySummary.Tiles.Add(this.ultraTileRemoteHosts);
            this.tilePanelOTIProxySummary.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // ultraTile7
            // 
            this.ultraTile7.AllowMoving = false;
            resources.ApplyResources(this.ultraTile7, "ultraTile7");
            this.ultraTile7.Control = this.splitContainer13;
            this.ultraTile7.Controls.Add(this.splitContainer13);
            this.ultraTile7.Name = "ultraTile7";
            this.ultraTile7.PositionInNormalMode = new System.Drawing.Point(0, 0);
            this.ultraTile7.Settings.BorderStyle = Infragistics.Win.UIElementBorderStyle.WindowsVista;
            resources.ApplyResources(appearance2, "appearance2");
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            appearance2.ForceApplyResources = "|FontData";
            this.ultraTile7.Settings.HeaderAppearance = appearance2;
            this.ultraTile7.Settings.HeaderExtent = 25;
            this.ultraTile7.Settings.ShowCloseButton = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTile7.Settings.ShowStateChangeButton = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTile7.Settings.ShowTileShadow = Infragistics.Win.DefaultableBoolean.False;
            // 
            // splitContainer13
            // 
            resources.ApplyResources(this.splitContainer13, "splitContainer13");
            this.splitContainer13.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer13.Name = "splitContainer13";
            // 
            // splitContainer13.Panel1
            // 
            this.splitContainer13.Panel1.Controls.Add(this.pictureBox13);
            // 
            // splitContainer13.Panel2
            // 
            this.splitContainer13.Panel2.Controls.Add(this.labelSummaryOTIProxyStatus);
            // 
            // pictureBox13
            // 
            this.pictureBox13.BackgroundImage = global::TelneLor.Server.AdminConsole.Properties.Resources.Summary_Gateway_status;
            resources.ApplyResources(this.pictureBox13, "pictureBox13");
            this.pictureBox13.Name = "pictureBox13";
            this.pictureBox13.TabStop = false;
            // 
            // labelSummaryOTIProxyStatus
            // 
            resources.ApplyResources(this.labelSummaryOTIProxyStatus, "labelSummaryOTIProxyStatus");
            this.labelSummaryOTIProxyStatus.ForeColor = System.Drawing.Color.DimGray;
            this.labelSummaryOTIProxyStatus.Name = "labelSummaryOTIProxyStatus";
            // 
            // ultraTileOtiSessionCount
            // 
            this.ultraTileOtiSessionCount.AllowMoving = false;
            resources.ApplyResources(this.ultraTileOtiSessionCount, "ultraTileOtiSessionCount");
            this.ultraTileOtiSessionCount.Control = this.splitContainer1;
            this.ultraTileOtiSessionCount.Controls.Add(this.splitContainer1);
            this.ultraTileOtiSessionCount.Name = "ultraTileOtiSessionCount";
            this.ultraTileOtiSessionCount.PositionInNormalMode = new System.Drawing.Point(1, 0);
            this.ultraTileOtiSessionCount.Settings.BorderStyle = Infragistics.Win.UIElementBorderStyle.WindowsVista;
            resources.ApplyResources(appearance18, "appearance18");
            resources.ApplyResources(appearance18.FontData, "appearance18.FontData");
            appearance18.ForceApplyResources = "|FontData";
            this.ultraTileOtiSessionCount.Settings.HeaderAppearance = appearance18;
            this.ultraTileOtiSessionCount.Settings.HeaderExtent = 25;
            this.ultraTileOtiSessionCount.Settings.ShowCloseButton = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTileOtiSessionCount.Settings.ShowStateChangeButton = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTileOtiSessionCount.Settings.ShowTileShadow = Infragistics.Win.DefaultableBoolean.False;
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.pictureBoxOtiSessionCount);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.labelOtiSessionCount);
            // 
            // pictureBoxOtiSessionCount
            // 
            this.pictureBoxOtiSessionCount.BackgroundImage = global::TelneLor.Server.AdminConsole.Properties.Resources.Summary_Active_Sessions_Count;
            resources.ApplyResources(this.pictureBoxOtiSessionCount, "pictureBoxOtiSessionCount");
            this.pictureBoxOtiSessionCount.Name = "pictureBoxOtiSessionCount";
            this.pictureBoxOtiSessionCount.TabStop = false;
            // 
            // labelOtiSessionCount
            // 
            resources.ApplyResources(this.labelOtiSessionCount, "labelOtiSessionCount");
            this.labelOtiSessionCount.ForeColor = System.Drawing.Color.DimGray;
            this.labelOtiSessionCount.Name = "labelOtiSessionCount";
            // 
            // ultraTileOnlineRemoteHosts
            // 
            this.ultraTileOnlineRemoteHosts.AllowMoving = false;
            resources.ApplyResources(this.ultraTileOnlineRemoteHosts, "ultraTileOnlineRemoteHosts");
            this.ultraTileOnlineRemoteHosts.Control = this.ucOnlineRemoteHosts;
            this.ultraTileOnlineRemoteHosts.Controls.Add(this.ucOnlineRemoteHosts);
            this.ultraTileOnlineRemoteHosts.Name = "ultraTileOnlineRemoteHosts";
            this.ultraTileOnlineRemoteHosts.PositionInNormalMode = new System.Drawing.Point(0, 1);
            this.ultraTileOnlineRemoteHosts.Settings.BorderStyle = Infragistics.Win.UIElementBorderStyle.WindowsVista;
            resources.ApplyResources(appearance4, "appearance4");
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            appearance4.ForceApplyResources = "FontData|";
            this.ultraTileOnlineRemoteHosts.Settings.HeaderAppearance = appearance4;
            this.ultraTileOnlineRemoteHosts.Settings.HeaderExtent = 25;
            this.ultraTileOnlineRemoteHosts.Settings.ShowCloseButton = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTileOnlineRemoteHosts.Settings.ShowStateChangeButton = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTileOnlineRemoteHosts.Settings.ShowTileShadow = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTileOnlineRemoteHosts.TabStop = false;
            // 
            // ucOnlineRemoteHosts
            // 
            this.ucOnlineRemoteHosts.FirstCategoryImage = global::TelneLor.Server.AdminConsole.Properties.Resources.Proxy_icon48x48_up;
            resources.ApplyResources(this.ucOnlineRemoteHosts, "ucOnlineRemoteHosts");
            this.ucOnlineRemoteHosts.FirstCategoryValue = "N/A";
            this.ucOnlineRemoteHosts.Name = "ucOnlineRemoteHosts";
            this.ucOnlineRemoteHosts.SecondCategoryImage = global::TelneLor.Server.AdminConsole.Properties.Resources.Proxy_icon48x48_max;
            this.ucOnlineRemoteHosts.SecondCategoryValue = "N/A";
            // 
            // ultraTileRemoteHosts
            // 
            this.ultraTileRemoteHosts.AllowMoving = false;
            resources.ApplyResources(this.ultraTileRemoteHosts, "ultraTileRemoteHosts");
            this.ultraTileRemoteHosts.Control = this.ucRemoteHosts;
            this.ultraTileRemoteHosts.Controls.Add(this.ucRemoteHosts);
            this.ultraTileRemoteHosts.Name = "ultraTileRemoteHosts";
            this.ultraTileRemoteHosts.PositionInNormalMode = new System.Drawing.Point(1, 1);
            this.ultraTileRemoteHosts.Settings.BorderStyle = Infragistics.Win.UIElementBorderStyle.WindowsVista;
            resources.ApplyResources(appearance12, "appearance12");
            resources.ApplyResources(appearance12.FontData, "appearance12.FontData");
            appearance12.ForceApplyResources = "FontData|";
            this.ultraTileRemoteHosts.Settings.HeaderAppearance = appearance12;
            this.ultraTileRemoteHosts.Settings.HeaderExtent = 25;
            this.ultraTileRemoteHosts.Settings.ShowCloseButton = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTileRemoteHosts.Settings.ShowStateChangeButton = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTileRemoteHosts.Settings.ShowTileShadow = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTileRemoteHosts.TabStop = false;
            // 
            // ucRemoteHosts
            // 
            this.ucRemoteHosts.FirstCategoryImage = global::TelneLor.Server.AdminConsole.Properties.Resources.Proxy_icon48x48_approved;
            resources.ApplyResources(this.ucRemoteHosts, "ucRemoteHosts");
            this.ucRemoteHosts.FirstCategoryValue = "N/A";
            this.ucRemoteHosts.Name = "ucRemoteHosts";
            this.ucRemoteHosts.SecondCategoryImage = global::TelneLor.Server.AdminConsole.Properties.Resources.Proxy_icon48x48_pending;
            this.ucRemoteHosts.SecondCategoryValue = "N/A";
            // 
            // OtiProxySummaryControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tilePanelOTIProxySummary);
            this.Name = "OtiProxySummaryControl";
            ((System.ComponentModel.ISupportInitialize)(this.tilePanelOTIProxySummary)).EndInit();
            this.tilePanelOTIProxySummary.ResumeLayout(false);
            this.ultraTile7.ResumeLayout(false);
            this.splitContainer13.Panel1.ResumeLayout(false);
            this.splitContainer13.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer13)).EndInit();
            this.splitContainer13.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox13)).EndInit();
            this.ultraTileOtiSessionCount.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxOtiSessionCount)).EndInit();
            this.ultraTileOnlineRemoteHosts.ResumeLayout(false);
            this.ultraTileRemoteHosts.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds the four tiles in a 2 by 2 grid and receives the F5 KeyDown.
        /// </summary>
        private Infragistics.Win.Misc.UltraTilePanel tilePanelOTIProxySummary;
        private Infragistics.Win.Misc.UltraTile ultraTile7;
        private System.Windows.Forms.SplitContainer splitContainer13;
        private System.Windows.Forms.PictureBox pictureBox13;
        /// <summary>
        /// Shows the running text, or the unknown text when the service is stopped or the query
        /// fails.
        /// </summary>
        private System.Windows.Forms.Label labelSummaryOTIProxyStatus;
        private Infragistics.Win.Misc.UltraTile ultraTileOtiSessionCount;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PictureBox pictureBoxOtiSessionCount;
        private System.Windows.Forms.Label labelOtiSessionCount;
        private Infragistics.Win.Misc.UltraTile ultraTileOnlineRemoteHosts;
        /// <summary>
        /// The first value is the online host count and the second is the maximum.
        /// </summary>
        private TelneLor.Server.AdminConsole.RoleCentralServer.TwoCategoriesSummaryControl ucOnlineRemoteHosts;
        private Infragistics.Win.Misc.UltraTile ultraTileRemoteHosts;
        /// <summary>
        /// The first value is the approved host count and the second is the pending count.
        /// </summary>
        private TelneLor.Server.AdminConsole.RoleCentralServer.TwoCategoriesSummaryControl ucRemoteHosts;
        #endregion Component Designer generated code
    }
}
