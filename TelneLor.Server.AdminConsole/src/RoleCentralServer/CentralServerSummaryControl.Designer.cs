namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    partial class CentralServerSummaryControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.Misc.UltraTilePanel tilePanelCentralServerSummary;
        private Infragistics.Win.Misc.UltraTile centralServerStatusUltraTile;
        private System.Windows.Forms.SplitContainer centralServerStatusSplitContainer;
        private System.Windows.Forms.PictureBox centralServerStatusIconPictureBox;
        private System.Windows.Forms.Label centralServerStatusTextLabel;
        private Infragistics.Win.Misc.UltraTile connectedUsersCountUltraTile;
        private Infragistics.Win.Misc.UltraTile connectedConsolesCountUltraTile;
        private Infragistics.Win.Misc.UltraTile enabledUsersCountUltraTile;
        private Infragistics.Win.Misc.UltraTile licenseSeatsCountUltraTile;
        private Infragistics.Win.Misc.UltraTile globalHostsCountUltraTile;
        private System.Windows.Forms.SplitContainer globalHostsCountSplitContainer;
        private System.Windows.Forms.PictureBox globalHostsCountIconPictureBox;
        private System.Windows.Forms.Label globalHostsCountStatusTextLabel;
        private TwoCategoriesSummaryControl connectedUsersTwoCategoriesSummaryControl;
        private TwoCategoriesSummaryControl connectedConsolesCountTwoCategoriesSummaryControl;
        private TwoCategoriesSummaryControl enabledUsersCountTwoCategoriesSummaryControl;
        private TwoCategoriesSummaryControl licenseSeatsCountTwoCategoriesSummaryControl;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CentralServerSummaryControl));
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            this.tilePanelCentralServerSummary = new Infragistics.Win.Misc.UltraTilePanel();
            this.centralServerStatusUltraTile = new Infragistics.Win.Misc.UltraTile();
            this.centralServerStatusSplitContainer = new System.Windows.Forms.SplitContainer();
            this.centralServerStatusIconPictureBox = new System.Windows.Forms.PictureBox();
            this.centralServerStatusTextLabel = new System.Windows.Forms.Label();
            this.connectedUsersCountUltraTile = new Infragistics.Win.Misc.UltraTile();
            this.connectedUsersTwoCategoriesSummaryControl = new TelneLor.Server.AdminConsole.RoleCentralServer.TwoCategoriesSummaryControl();
            this.connectedConsolesCountUltraTile = new Infragistics.Win.Misc.UltraTile();
            this.connectedConsolesCountTwoCategoriesSummaryControl = new TelneLor.Server.AdminConsole.RoleCentralServer.TwoCategoriesSummaryControl();
            this.enabledUsersCountUltraTile = new Infragistics.Win.Misc.UltraTile();
            this.enabledUsersCountTwoCategoriesSummaryControl = new TelneLor.Server.AdminConsole.RoleCentralServer.TwoCategoriesSummaryControl();
            this.licenseSeatsCountUltraTile = new Infragistics.Win.Misc.UltraTile();
            this.licenseSeatsCountTwoCategoriesSummaryControl = new TelneLor.Server.AdminConsole.RoleCentralServer.TwoCategoriesSummaryControl();
            this.globalHostsCountUltraTile = new Infragistics.Win.Misc.UltraTile();
            this.globalHostsCountSplitContainer = new System.Windows.Forms.SplitContainer();
            this.globalHostsCountIconPictureBox = new System.Windows.Forms.PictureBox();
            this.globalHostsCountStatusTextLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.tilePanelCentralServerSummary)).BeginInit();
            this.tilePanelCentralServerSummary.SuspendLayout();
            this.centralServerStatusUltraTile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.centralServerStatusSplitContainer)).BeginInit();
            this.centralServerStatusSplitContainer.Panel1.SuspendLayout();
            this.centralServerStatusSplitContainer.Panel2.SuspendLayout();
            this.centralServerStatusSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.centralServerStatusIconPictureBox)).BeginInit();
            this.connectedUsersCountUltraTile.SuspendLayout();
            this.connectedConsolesCountUltraTile.SuspendLayout();
            this.enabledUsersCountUltraTile.SuspendLayout();
            this.licenseSeatsCountUltraTile.SuspendLayout();
            this.globalHostsCountUltraTile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.globalHostsCountSplitContainer)).BeginInit();
            this.globalHostsCountSplitContainer.Panel1.SuspendLayout();
            this.globalHostsCountSplitContainer.Panel2.SuspendLayout();
            this.globalHostsCountSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.globalHostsCountIconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // tilePanelCentralServerSummary
            // 
            appearance1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(132)))), ((int)(((byte)(157)))), ((int)(((byte)(189)))));
            this.tilePanelCentralServerSummary.Appearance = appearance1;
            this.tilePanelCentralServerSummary.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.tilePanelCentralServerSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tilePanelCentralServerSummary.Location = new System.Drawing.Point(0, 0);
            this.tilePanelCentralServerSummary.MaximumVisibleLargeTiles = 1;
            this.tilePanelCentralServerSummary.MinimumTileSize = new System.Drawing.Size(280, 200);
            this.tilePanelCentralServerSummary.Name = "tilePanelCentralServerSummary";
            this.tilePanelCentralServerSummary.NormalModeDimensions = new System.Drawing.Size(3, 2);
            this.tilePanelCentralServerSummary.Size = new System.Drawing.Size(1058, 563);
            this.tilePanelCentralServerSummary.TabIndex = 2;
            this.tilePanelCentralServerSummary.Tiles.Add(this.centralServerStatusUltraTile);
            this.tilePanelCentralServerSummary.Tiles.Add(this.connectedUsersCountUltraTile);
            this.tilePanelCentralServerSummary.Tiles.Add(this.connectedConsolesCountUltraTile);
            this.tilePanelCentralServerSummary.Tiles.Add(this.enabledUsersCountUltraTile);
            this.tilePanelCentralServerSummary.Tiles.Add(this.licenseSeatsCountUltraTile);
            this.tilePanelCentralServerSummary.Tiles.Add(this.globalHostsCountUltraTile);
            this.tilePanelCentralServerSummary.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // centralServerStatusUltraTile
            // 
            this.centralServerStatusUltraTile.AllowMoving = false;
            this.centralServerStatusUltraTile.Caption = "Central Server Status";
            this.centralServerStatusUltraTile.Control = this.centralServerStatusSplitContainer;
            this.centralServerStatusUltraTile.Controls.Add(this.centralServerStatusSplitContainer);
            this.centralServerStatusUltraTile.Name = "centralServerStatusUltraTile";
            this.centralServerStatusUltraTile.PositionInNormalMode = new System.Drawing.Point(0, 0);
            this.centralServerStatusUltraTile.Settings.BorderStyle = Infragistics.Win.UIElementBorderStyle.Etched;
            appearance2.TextVAlignAsString = "Middle";
            this.centralServerStatusUltraTile.Settings.HeaderAppearance = appearance2;
            this.centralServerStatusUltraTile.Settings.HeaderExtent = 25;
            this.centralServerStatusUltraTile.Settings.ShowCloseButton = Infragistics.Win.DefaultableBoolean.False;
            this.centralServerStatusUltraTile.Settings.ShowStateChangeButton = Infragistics.Win.DefaultableBoolean.False;
            this.centralServerStatusUltraTile.Settings.ShowTileShadow = Infragistics.Win.DefaultableBoolean.False;
            this.centralServerStatusUltraTile.TabIndex = 0;
            this.centralServerStatusUltraTile.TabStop = false;
            // 
            // centralServerStatusSplitContainer
            // 
            this.centralServerStatusSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.centralServerStatusSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.centralServerStatusSplitContainer.IsSplitterFixed = true;
            this.centralServerStatusSplitContainer.Location = new System.Drawing.Point(2, 27);
            this.centralServerStatusSplitContainer.Name = "centralServerStatusSplitContainer";
            this.centralServerStatusSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // centralServerStatusSplitContainer.Panel1
            // 
            this.centralServerStatusSplitContainer.Panel1.Controls.Add(this.centralServerStatusIconPictureBox);
            this.centralServerStatusSplitContainer.Panel1MinSize = 50;
            // 
            // centralServerStatusSplitContainer.Panel2
            // 
            this.centralServerStatusSplitContainer.Panel2.Controls.Add(this.centralServerStatusTextLabel);
            this.centralServerStatusSplitContainer.Panel2MinSize = 40;
            this.centralServerStatusSplitContainer.Size = new System.Drawing.Size(334, 236);
            this.centralServerStatusSplitContainer.SplitterDistance = 195;
            this.centralServerStatusSplitContainer.SplitterWidth = 1;
            this.centralServerStatusSplitContainer.TabIndex = 0;
            this.centralServerStatusSplitContainer.TabStop = false;
            // 
            // centralServerStatusIconPictureBox
            // 
            this.centralServerStatusIconPictureBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("centralServerStatusIconPictureBox.BackgroundImage")));
            this.centralServerStatusIconPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.centralServerStatusIconPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.centralServerStatusIconPictureBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.centralServerStatusIconPictureBox.Location = new System.Drawing.Point(0, 0);
            this.centralServerStatusIconPictureBox.Name = "centralServerStatusIconPictureBox";
            this.centralServerStatusIconPictureBox.Size = new System.Drawing.Size(334, 195);
            this.centralServerStatusIconPictureBox.TabIndex = 1;
            this.centralServerStatusIconPictureBox.TabStop = false;
            // 
            // centralServerStatusTextLabel
            // 
            this.centralServerStatusTextLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.centralServerStatusTextLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.centralServerStatusTextLabel.ForeColor = System.Drawing.Color.DimGray;
            this.centralServerStatusTextLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.centralServerStatusTextLabel.Location = new System.Drawing.Point(0, 0);
            this.centralServerStatusTextLabel.Name = "centralServerStatusTextLabel";
            this.centralServerStatusTextLabel.Size = new System.Drawing.Size(334, 40);
            this.centralServerStatusTextLabel.TabIndex = 1;
            this.centralServerStatusTextLabel.Text = "N/A";
            this.centralServerStatusTextLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.centralServerStatusTextLabel.UseMnemonic = false;
            // 
            // connectedUsersCountUltraTile
            // 
            this.connectedUsersCountUltraTile.AllowMoving = false;
            this.connectedUsersCountUltraTile.Caption = "Connected Users Count";
            this.connectedUsersCountUltraTile.Control = this.connectedUsersTwoCategoriesSummaryControl;
            this.connectedUsersCountUltraTile.Controls.Add(this.connectedUsersTwoCategoriesSummaryControl);
            this.connectedUsersCountUltraTile.Name = "connectedUsersCountUltraTile";
            this.connectedUsersCountUltraTile.PositionInNormalMode = new System.Drawing.Point(1, 0);
            this.connectedUsersCountUltraTile.Settings.BorderStyle = Infragistics.Win.UIElementBorderStyle.Etched;
            appearance3.TextVAlignAsString = "Middle";
            this.connectedUsersCountUltraTile.Settings.HeaderAppearance = appearance3;
            this.connectedUsersCountUltraTile.Settings.HeaderExtent = 25;
            this.connectedUsersCountUltraTile.Settings.ShowCloseButton = Infragistics.Win.DefaultableBoolean.False;
            this.connectedUsersCountUltraTile.Settings.ShowStateChangeButton = Infragistics.Win.DefaultableBoolean.False;
            this.connectedUsersCountUltraTile.Settings.ShowTileShadow = Infragistics.Win.DefaultableBoolean.False;
            this.connectedUsersCountUltraTile.TabIndex = 2;
            this.connectedUsersCountUltraTile.TabStop = false;
            // 
            // connectedUsersTwoCategoriesSummaryControl
            // 
            this.connectedUsersTwoCategoriesSummaryControl.FirstCategoryImage = ((System.Drawing.Image)(resources.GetObject("connectedUsersTwoCategoriesSummaryControl.FirstCategoryImage")));
            this.connectedUsersTwoCategoriesSummaryControl.FirstCategoryTitle = "TelneLor Remote Suport Users";
            this.connectedUsersTwoCategoriesSummaryControl.FirstCategoryValue = "N/A";
            this.connectedUsersTwoCategoriesSummaryControl.Location = new System.Drawing.Point(2, 27);
            this.connectedUsersTwoCategoriesSummaryControl.Name = "connectedUsersTwoCategoriesSummaryControl";
            this.connectedUsersTwoCategoriesSummaryControl.SecondCategoryImage = ((System.Drawing.Image)(resources.GetObject("connectedUsersTwoCategoriesSummaryControl.SecondCategoryImage")));
            this.connectedUsersTwoCategoriesSummaryControl.SecondCategoryTitle = "TelneLor Mini Remote Control Users";
            this.connectedUsersTwoCategoriesSummaryControl.SecondCategoryValue = "N/A";
            this.connectedUsersTwoCategoriesSummaryControl.Size = new System.Drawing.Size(334, 236);
            this.connectedUsersTwoCategoriesSummaryControl.TabIndex = 0;
            // 
            // connectedConsolesCountUltraTile
            // 
            this.connectedConsolesCountUltraTile.AllowMoving = false;
            this.connectedConsolesCountUltraTile.Caption = "Connected Consoles Count";
            this.connectedConsolesCountUltraTile.Control = this.connectedConsolesCountTwoCategoriesSummaryControl;
            this.connectedConsolesCountUltraTile.Controls.Add(this.connectedConsolesCountTwoCategoriesSummaryControl);
            this.connectedConsolesCountUltraTile.Name = "connectedConsolesCountUltraTile";
            this.connectedConsolesCountUltraTile.PositionInNormalMode = new System.Drawing.Point(2, 0);
            this.connectedConsolesCountUltraTile.Settings.BorderStyle = Infragistics.Win.UIElementBorderStyle.Etched;
            appearance4.TextVAlignAsString = "Middle";
            this.connectedConsolesCountUltraTile.Settings.HeaderAppearance = appearance4;
            this.connectedConsolesCountUltraTile.Settings.HeaderExtent = 25;
            this.connectedConsolesCountUltraTile.Settings.ShowCloseButton = Infragistics.Win.DefaultableBoolean.False;
            this.connectedConsolesCountUltraTile.Settings.ShowStateChangeButton = Infragistics.Win.DefaultableBoolean.False;
            this.connectedConsolesCountUltraTile.Settings.ShowTileShadow = Infragistics.Win.DefaultableBoolean.False;
            this.connectedConsolesCountUltraTile.TabIndex = 3;
            this.connectedConsolesCountUltraTile.TabStop = false;
            // 
            // connectedConsolesCountTwoCategoriesSummaryControl
            // 
            this.connectedConsolesCountTwoCategoriesSummaryControl.FirstCategoryImage = ((System.Drawing.Image)(resources.GetObject("connectedConsolesCountTwoCategoriesSummaryControl.FirstCategoryImage")));
            this.connectedConsolesCountTwoCategoriesSummaryControl.FirstCategoryTitle = "TelneLor Remote Suport Consoles";
            this.connectedConsolesCountTwoCategoriesSummaryControl.FirstCategoryValue = "N/A";
            this.connectedConsolesCountTwoCategoriesSummaryControl.Location = new System.Drawing.Point(2, 27);
            this.connectedConsolesCountTwoCategoriesSummaryControl.Name = "connectedConsolesCountTwoCategoriesSummaryControl";
            this.connectedConsolesCountTwoCategoriesSummaryControl.SecondCategoryImage = ((System.Drawing.Image)(resources.GetObject("connectedConsolesCountTwoCategoriesSummaryControl.SecondCategoryImage")));
            this.connectedConsolesCountTwoCategoriesSummaryControl.SecondCategoryTitle = "TelneLor Mini Remote Control Consoles";
            this.connectedConsolesCountTwoCategoriesSummaryControl.SecondCategoryValue = "N/A";
            this.connectedConsolesCountTwoCategoriesSummaryControl.Size = new System.Drawing.Size(334, 236);
            this.connectedConsolesCountTwoCategoriesSummaryControl.TabIndex = 0;
            // 
            // enabledUsersCountUltraTile
            // 
            this.enabledUsersCountUltraTile.AllowMoving = false;
            this.enabledUsersCountUltraTile.Caption = "Enabled Users Count";
            this.enabledUsersCountUltraTile.Control = this.enabledUsersCountTwoCategoriesSummaryControl;
            this.enabledUsersCountUltraTile.Controls.Add(this.enabledUsersCountTwoCategoriesSummaryControl);
            this.enabledUsersCountUltraTile.Name = "enabledUsersCountUltraTile";
            this.enabledUsersCountUltraTile.PositionInNormalMode = new System.Drawing.Point(0, 1);
            this.enabledUsersCountUltraTile.Settings.BorderStyle = Infragistics.Win.UIElementBorderStyle.Etched;
            appearance5.TextVAlignAsString = "Middle";
            this.enabledUsersCountUltraTile.Settings.HeaderAppearance = appearance5;
            this.enabledUsersCountUltraTile.Settings.HeaderExtent = 25;
            this.enabledUsersCountUltraTile.Settings.ShowCloseButton = Infragistics.Win.DefaultableBoolean.False;
            this.enabledUsersCountUltraTile.Settings.ShowStateChangeButton = Infragistics.Win.DefaultableBoolean.False;
            this.enabledUsersCountUltraTile.Settings.ShowTileShadow = Infragistics.Win.DefaultableBoolean.False;
            this.enabledUsersCountUltraTile.TabIndex = 4;
            this.enabledUsersCountUltraTile.TabStop = false;
            // 
            // enabledUsersCountTwoCategoriesSummaryControl
            // 
            this.enabledUsersCountTwoCategoriesSummaryControl.FirstCategoryImage = ((System.Drawing.Image)(resources.GetObject("enabledUsersCountTwoCategoriesSummaryControl.FirstCategoryImage")));
            this.enabledUsersCountTwoCategoriesSummaryControl.FirstCategoryTitle = "TelneLor Remote Suport Users";
            this.enabledUsersCountTwoCategoriesSummaryControl.FirstCategoryValue = "N/A";
            this.enabledUsersCountTwoCategoriesSummaryControl.Location = new System.Drawing.Point(2, 27);
            this.enabledUsersCountTwoCategoriesSummaryControl.Name = "enabledUsersCountTwoCategoriesSummaryControl";
            this.enabledUsersCountTwoCategoriesSummaryControl.SecondCategoryImage = ((System.Drawing.Image)(resources.GetObject("enabledUsersCountTwoCategoriesSummaryControl.SecondCategoryImage")));
            this.enabledUsersCountTwoCategoriesSummaryControl.SecondCategoryTitle = "TelneLor Mini Remote Control Users";
            this.enabledUsersCountTwoCategoriesSummaryControl.SecondCategoryValue = "N/A";
            this.enabledUsersCountTwoCategoriesSummaryControl.Size = new System.Drawing.Size(334, 236);
            this.enabledUsersCountTwoCategoriesSummaryControl.TabIndex = 0;
            // 
            // licenseSeatsCountUltraTile
            // 
            this.licenseSeatsCountUltraTile.AllowMoving = false;
            this.licenseSeatsCountUltraTile.Caption = "License Seats Count";
            this.licenseSeatsCountUltraTile.Control = this.licenseSeatsCountTwoCategoriesSummaryControl;
            this.licenseSeatsCountUltraTile.Controls.Add(this.licenseSeatsCountTwoCategoriesSummaryControl);
            this.licenseSeatsCountUltraTile.Name = "licenseSeatsCountUltraTile";
            this.licenseSeatsCountUltraTile.PositionInNormalMode = new System.Drawing.Point(1, 1);
            this.licenseSeatsCountUltraTile.Settings.BorderStyle = Infragistics.Win.UIElementBorderStyle.Etched;
            appearance6.TextVAlignAsString = "Middle";
            this.licenseSeatsCountUltraTile.Settings.HeaderAppearance = appearance6;
            this.licenseSeatsCountUltraTile.Settings.HeaderExtent = 25;
            this.licenseSeatsCountUltraTile.Settings.ShowCloseButton = Infragistics.Win.DefaultableBoolean.False;
            this.licenseSeatsCountUltraTile.Settings.ShowStateChangeButton = Infragistics.Win.DefaultableBoolean.False;
            this.licenseSeatsCountUltraTile.Settings.ShowTileShadow = Infragistics.Win.DefaultableBoolean.False;
            this.licenseSeatsCountUltraTile.TabIndex = 5;
            this.licenseSeatsCountUltraTile.TabStop = false;
            // 
            // licenseSeatsCountTwoCategoriesSummaryControl
            // 
            this.licenseSeatsCountTwoCategoriesSummaryControl.FirstCategoryImage = ((System.Drawing.Image)(resources.GetObject("licenseSeatsCountTwoCategoriesSummaryControl.FirstCategoryImage")));
            this.licenseSeatsCountTwoCategoriesSummaryControl.FirstCategoryTitle = "TelneLor Remote Suport {0} Internet sessions";
            this.licenseSeatsCountTwoCategoriesSummaryControl.FirstCategoryValue = "N/A";
            this.licenseSeatsCountTwoCategoriesSummaryControl.Location = new System.Drawing.Point(2, 27);
            this.licenseSeatsCountTwoCategoriesSummaryControl.Name = "licenseSeatsCountTwoCategoriesSummaryControl";
            this.licenseSeatsCountTwoCategoriesSummaryControl.SecondCategoryImage = ((System.Drawing.Image)(resources.GetObject("licenseSeatsCountTwoCategoriesSummaryControl.SecondCategoryImage")));
            this.licenseSeatsCountTwoCategoriesSummaryControl.SecondCategoryTitle = "TelneLor Mini Remote Control {0} Internet sessions";
            this.licenseSeatsCountTwoCategoriesSummaryControl.SecondCategoryValue = "N/A";
            this.licenseSeatsCountTwoCategoriesSummaryControl.Size = new System.Drawing.Size(334, 236);
            this.licenseSeatsCountTwoCategoriesSummaryControl.TabIndex = 0;
            // 
            // globalHostsCountUltraTile
            // 
            this.globalHostsCountUltraTile.AllowMoving = false;
            this.globalHostsCountUltraTile.Caption = "Global Hosts Count";
            this.globalHostsCountUltraTile.Control = this.globalHostsCountSplitContainer;
            this.globalHostsCountUltraTile.Controls.Add(this.globalHostsCountSplitContainer);
            this.globalHostsCountUltraTile.Name = "globalHostsCountUltraTile";
            this.globalHostsCountUltraTile.PositionInNormalMode = new System.Drawing.Point(2, 1);
            this.globalHostsCountUltraTile.Settings.BorderStyle = Infragistics.Win.UIElementBorderStyle.Etched;
            appearance7.TextVAlignAsString = "Middle";
            this.globalHostsCountUltraTile.Settings.HeaderAppearance = appearance7;
            this.globalHostsCountUltraTile.Settings.HeaderExtent = 25;
            this.globalHostsCountUltraTile.Settings.ShowCloseButton = Infragistics.Win.DefaultableBoolean.False;
            this.globalHostsCountUltraTile.Settings.ShowStateChangeButton = Infragistics.Win.DefaultableBoolean.False;
            this.globalHostsCountUltraTile.Settings.ShowTileShadow = Infragistics.Win.DefaultableBoolean.False;
            this.globalHostsCountUltraTile.TabIndex = 6;
            this.globalHostsCountUltraTile.TabStop = false;
            // 
            // globalHostsCountSplitContainer
            // 
            this.globalHostsCountSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.globalHostsCountSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.globalHostsCountSplitContainer.IsSplitterFixed = true;
            this.globalHostsCountSplitContainer.Location = new System.Drawing.Point(2, 27);
            this.globalHostsCountSplitContainer.Margin = new System.Windows.Forms.Padding(0);
            this.globalHostsCountSplitContainer.Name = "globalHostsCountSplitContainer";
            this.globalHostsCountSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // globalHostsCountSplitContainer.Panel1
            // 
            this.globalHostsCountSplitContainer.Panel1.Controls.Add(this.globalHostsCountIconPictureBox);
            // 
            // globalHostsCountSplitContainer.Panel2
            // 
            this.globalHostsCountSplitContainer.Panel2.Controls.Add(this.globalHostsCountStatusTextLabel);
            this.globalHostsCountSplitContainer.Panel2MinSize = 40;
            this.globalHostsCountSplitContainer.Size = new System.Drawing.Size(334, 236);
            this.globalHostsCountSplitContainer.SplitterDistance = 195;
            this.globalHostsCountSplitContainer.SplitterWidth = 1;
            this.globalHostsCountSplitContainer.TabIndex = 0;
            // 
            // globalHostsCountIconPictureBox
            // 
            this.globalHostsCountIconPictureBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("globalHostsCountIconPictureBox.BackgroundImage")));
            this.globalHostsCountIconPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.globalHostsCountIconPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.globalHostsCountIconPictureBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.globalHostsCountIconPictureBox.Location = new System.Drawing.Point(0, 0);
            this.globalHostsCountIconPictureBox.Name = "globalHostsCountIconPictureBox";
            this.globalHostsCountIconPictureBox.Size = new System.Drawing.Size(334, 195);
            this.globalHostsCountIconPictureBox.TabIndex = 0;
            this.globalHostsCountIconPictureBox.TabStop = false;
            // 
            // globalHostsCountStatusTextLabel
            // 
            this.globalHostsCountStatusTextLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.globalHostsCountStatusTextLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.globalHostsCountStatusTextLabel.ForeColor = System.Drawing.Color.DimGray;
            this.globalHostsCountStatusTextLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.globalHostsCountStatusTextLabel.Location = new System.Drawing.Point(0, 0);
            this.globalHostsCountStatusTextLabel.Name = "globalHostsCountStatusTextLabel";
            this.globalHostsCountStatusTextLabel.Size = new System.Drawing.Size(334, 40);
            this.globalHostsCountStatusTextLabel.TabIndex = 0;
            this.globalHostsCountStatusTextLabel.Text = "N/A";
            this.globalHostsCountStatusTextLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.globalHostsCountStatusTextLabel.UseMnemonic = false;
            // 
            // CentralServerSummaryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tilePanelCentralServerSummary);
            this.Name = "CentralServerSummaryControl";
            this.Size = new System.Drawing.Size(1058, 563);
            ((System.ComponentModel.ISupportInitialize)(this.tilePanelCentralServerSummary)).EndInit();
            this.tilePanelCentralServerSummary.ResumeLayout(false);
            this.centralServerStatusUltraTile.ResumeLayout(false);
            this.centralServerStatusSplitContainer.Panel1.ResumeLayout(false);
            this.centralServerStatusSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.centralServerStatusSplitContainer)).EndInit();
            this.centralServerStatusSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.centralServerStatusIconPictureBox)).EndInit();
            this.connectedUsersCountUltraTile.ResumeLayout(false);
            this.connectedConsolesCountUltraTile.ResumeLayout(false);
            this.enabledUsersCountUltraTile.ResumeLayout(false);
            this.licenseSeatsCountUltraTile.ResumeLayout(false);
            this.globalHostsCountUltraTile.ResumeLayout(false);
            this.globalHostsCountSplitContainer.Panel1.ResumeLayout(false);
            this.globalHostsCountSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.globalHostsCountSplitContainer)).EndInit();
            this.globalHostsCountSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.globalHostsCountIconPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
