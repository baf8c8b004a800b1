namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    partial class ComponentConfiguration
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelDisconnected = new System.Windows.Forms.Panel();
            this.labelDescription2 = new System.Windows.Forms.Label();
            this.labelDescription1 = new System.Windows.Forms.Label();
            this.labelOff = new System.Windows.Forms.Label();
            this.pictureStatus = new System.Windows.Forms.PictureBox();
            this.labelOr = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelHeader = new System.Windows.Forms.Label();
            this.icon = new System.Windows.Forms.PictureBox();
            this.iconInfo = new System.Windows.Forms.PictureBox();
            this.panelConnected = new System.Windows.Forms.Panel();
            this.labelEditDetails = new System.Windows.Forms.Label();
            this.agentUrlPictureBox = new System.Windows.Forms.PictureBox();
            this.internetSesUrlPictureBox = new System.Windows.Forms.PictureBox();
            this.communicationPortPictureBox = new System.Windows.Forms.PictureBox();
            this.servicePortPictureBox = new System.Windows.Forms.PictureBox();
            this.ipAdressInfoPictureBox = new System.Windows.Forms.PictureBox();
            this.labelAgentDownloadUrl = new System.Windows.Forms.Label();
            this.labelAgentDownloadDesc = new System.Windows.Forms.Label();
            this.labelInternetSessionUrl = new System.Windows.Forms.Label();
            this.labelInternetSessionDesc = new System.Windows.Forms.Label();
            this.buttonEdit = new Infragistics.Win.Misc.UltraButton();
            this.labelCommunicationPort = new System.Windows.Forms.Label();
            this.labelCommunicationDesc = new System.Windows.Forms.Label();
            this.labelServicePort = new System.Windows.Forms.Label();
            this.labelServiceDesc = new System.Windows.Forms.Label();
            this.labelIPAddress = new System.Windows.Forms.Label();
            this.labelIPAddrDesc = new System.Windows.Forms.Label();
            this.labelConnectedStatus = new System.Windows.Forms.Label();
            this.buttonTurnOnOff = new Infragistics.Win.Misc.UltraButton();
            this.buttonConnect = new Infragistics.Win.Misc.UltraButton();
            this.toolTipButton = new System.Windows.Forms.ToolTip(this.components);
            this.panelDisconnected.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconInfo)).BeginInit();
            this.panelConnected.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.agentUrlPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.internetSesUrlPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.communicationPortPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.servicePortPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ipAdressInfoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // panelDisconnected
            // 
            this.panelDisconnected.Controls.Add(this.labelDescription2);
            this.panelDisconnected.Controls.Add(this.labelDescription1);
            this.panelDisconnected.Controls.Add(this.labelOff);
            this.panelDisconnected.Location = new System.Drawing.Point(65, 120);
            this.panelDisconnected.Name = "panelDisconnected";
            this.panelDisconnected.Size = new System.Drawing.Size(190, 245);
            this.panelDisconnected.TabIndex = 17;
            // 
            // labelDescription2
            // 
            this.labelDescription2.ForeColor = System.Drawing.Color.Navy;
            this.labelDescription2.Location = new System.Drawing.Point(0, 148);
            this.labelDescription2.Name = "labelDescription2";
            this.labelDescription2.Size = new System.Drawing.Size(175, 92);
            this.labelDescription2.TabIndex = 2;
            this.labelDescription2.Text = "Connect Network Machine is available only on machines where Central Server component is running locally.";
            // 
            // labelDescription1
            // 
            this.labelDescription1.ForeColor = System.Drawing.Color.DarkGray;
            this.labelDescription1.Location = new System.Drawing.Point(0, 28);
            this.labelDescription1.Name = "labelDescription1";
            this.labelDescription1.Size = new System.Drawing.Size(185, 120);
            this.labelDescription1.TabIndex = 1;
            this.labelDescription1.Text = "Click the Turn on button above, to run the Internet Proxy component on current machine or click Connect network machine button to connect Internet Proxy component running on different network machine.";
            // 
            // labelOff
            // 
            this.labelOff.AutoSize = true;
            this.labelOff.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelOff.ForeColor = System.Drawing.Color.Navy;
            this.labelOff.Location = new System.Drawing.Point(0, 11);
            this.labelOff.Name = "labelOff";
            this.labelOff.Size = new System.Drawing.Size(28, 15);
            this.labelOff.TabIndex = 0;
            this.labelOff.Text = "OFF";
            // 
            // pictureStatus
            // 
            this.pictureStatus.BackColor = System.Drawing.Color.FromArgb(221, 221, 221);
            this.pictureStatus.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.Disconnected;
            this.pictureStatus.Location = new System.Drawing.Point(4, 120);
            this.pictureStatus.Name = "pictureStatus";
            this.pictureStatus.Size = new System.Drawing.Size(47, 245);
            this.pictureStatus.TabIndex = 16;
            this.pictureStatus.TabStop = false;
            // 
            // labelOr
            // 
            this.labelOr.AutoSize = true;
            this.labelOr.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelOr.Location = new System.Drawing.Point(191, 56);
            this.labelOr.Name = "labelOr";
            this.labelOr.Size = new System.Drawing.Size(32, 15);
            this.labelOr.TabIndex = 14;
            this.labelOr.Text = "- or -";
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.labelTitle.Location = new System.Drawing.Point(65, 30);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(90, 18);
            this.labelTitle.TabIndex = 12;
            this.labelTitle.Text = "Component";
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelHeader.Location = new System.Drawing.Point(65, 15);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(70, 15);
            this.labelHeader.TabIndex = 11;
            this.labelHeader.Text = "TelneLor";
            // 
            // icon
            // 
            this.icon.Location = new System.Drawing.Point(15, 15);
            this.icon.Name = "icon";
            this.icon.Size = new System.Drawing.Size(32, 34);
            this.icon.TabIndex = 10;
            this.icon.TabStop = false;
            // 
            // iconInfo
            // 
            this.iconInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.iconInfo.Location = new System.Drawing.Point(236, 6);
            this.iconInfo.Name = "iconInfo";
            this.iconInfo.Size = new System.Drawing.Size(17, 17);
            this.iconInfo.TabIndex = 18;
            this.iconInfo.TabStop = false;
            this.iconInfo.Click += new System.EventHandler(this.IconInfoClick);
            this.iconInfo.MouseEnter += new System.EventHandler(this.IconInfoMouseEnter);
            // 
            // panelConnected
            // 
            this.panelConnected.Controls.Add(this.labelEditDetails);
            this.panelConnected.Controls.Add(this.agentUrlPictureBox);
            this.panelConnected.Controls.Add(this.internetSesUrlPictureBox);
            this.panelConnected.Controls.Add(this.communicationPortPictureBox);
            this.panelConnected.Controls.Add(this.servicePortPictureBox);
            this.panelConnected.Controls.Add(this.ipAdressInfoPictureBox);
            this.panelConnected.Controls.Add(this.labelAgentDownloadUrl);
            this.panelConnected.Controls.Add(this.labelAgentDownloadDesc);
            this.panelConnected.Controls.Add(this.labelInternetSessionUrl);
            this.panelConnected.Controls.Add(this.labelInternetSessionDesc);
            this.panelConnected.Controls.Add(this.buttonEdit);
            this.panelConnected.Controls.Add(this.labelCommunicationPort);
            this.panelConnected.Controls.Add(this.labelCommunicationDesc);
            this.panelConnected.Controls.Add(this.labelServicePort);
            this.panelConnected.Controls.Add(this.labelServiceDesc);
            this.panelConnected.Controls.Add(this.labelIPAddress);
            this.panelConnected.Controls.Add(this.labelIPAddrDesc);
            this.panelConnected.Controls.Add(this.labelConnectedStatus);
            this.panelConnected.Location = new System.Drawing.Point(65, 120);
            this.panelConnected.Name = "panelConnected";
            this.panelConnected.Size = new System.Drawing.Size(190, 245);
            this.panelConnected.TabIndex = 3;
            // 
            // labelEditDetails
            // 
            this.labelEditDetails.AutoSize = true;
            this.labelEditDetails.Location = new System.Drawing.Point(66, 26);
            this.labelEditDetails.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlText);
            this.labelEditDetails.Name = "labelEditDetails";
            this.labelEditDetails.Size = new System.Drawing.Size(99, 15);
            this.labelEditDetails.TabIndex = 17;
            this.labelEditDetails.Text = "labelEditDetails";
            // 
            // agentUrlPictureBox
            // 
            this.agentUrlPictureBox.Location = new System.Drawing.Point(106, 174);
            this.agentUrlPictureBox.Name = "agentUrlPictureBox";
            this.agentUrlPictureBox.Size = new System.Drawing.Size(12, 12);
            this.agentUrlPictureBox.TabIndex = 16;
            this.agentUrlPictureBox.TabStop = false;
            this.agentUrlPictureBox.Visible = false;
            // 
            // internetSesUrlPictureBox
            // 
            this.internetSesUrlPictureBox.Location = new System.Drawing.Point(103, 147);
            this.internetSesUrlPictureBox.Name = "internetSesUrlPictureBox";
            this.internetSesUrlPictureBox.Size = new System.Drawing.Size(12, 12);
            this.internetSesUrlPictureBox.TabIndex = 15;
            this.internetSesUrlPictureBox.TabStop = false;
            this.internetSesUrlPictureBox.MouseEnter += new System.EventHandler(this.InternetSesUrlPictureBox_MouseEnter);
            // 
            // communicationPortPictureBox
            // 
            this.communicationPortPictureBox.Location = new System.Drawing.Point(103, 118);
            this.communicationPortPictureBox.Name = "communicationPortPictureBox";
            this.communicationPortPictureBox.Size = new System.Drawing.Size(12, 12);
            this.communicationPortPictureBox.TabIndex = 14;
            this.communicationPortPictureBox.TabStop = false;
            this.communicationPortPictureBox.MouseEnter += new System.EventHandler(this.CommunicationPortPictureBox_MouseEnter);
            // 
            // servicePortPictureBox
            // 
            this.servicePortPictureBox.Location = new System.Drawing.Point(69, 91);
            this.servicePortPictureBox.Name = "servicePortPictureBox";
            this.servicePortPictureBox.Size = new System.Drawing.Size(12, 12);
            this.servicePortPictureBox.TabIndex = 13;
            this.servicePortPictureBox.TabStop = false;
            this.servicePortPictureBox.MouseEnter += new System.EventHandler(this.ServicePortPictureBox_MouseEnter);
            // 
            // ipAdressInfoPictureBox
            // 
            this.ipAdressInfoPictureBox.Location = new System.Drawing.Point(122, 63);
            this.ipAdressInfoPictureBox.Name = "ipAdressInfoPictureBox";
            this.ipAdressInfoPictureBox.Size = new System.Drawing.Size(12, 12);
            this.ipAdressInfoPictureBox.TabIndex = 12;
            this.ipAdressInfoPictureBox.TabStop = false;
            this.ipAdressInfoPictureBox.MouseEnter += new System.EventHandler(this.IpAdressInfoPictureBox_MouseEnter);
            // 
            // labelAgentDownloadUrl
            // 
            this.labelAgentDownloadUrl.AutoEllipsis = true;
            this.labelAgentDownloadUrl.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelAgentDownloadUrl.Location = new System.Drawing.Point(0, 187);
            this.labelAgentDownloadUrl.Name = "labelAgentDownloadUrl";
            this.labelAgentDownloadUrl.Size = new System.Drawing.Size(183, 14);
            this.labelAgentDownloadUrl.TabIndex = 11;
            this.labelAgentDownloadUrl.Text = "https://0.0.0.0/...";
            this.labelAgentDownloadUrl.Visible = false;
            // 
            // labelAgentDownloadDesc
            // 
            this.labelAgentDownloadDesc.AutoSize = true;
            this.labelAgentDownloadDesc.ForeColor = System.Drawing.Color.DarkGray;
            this.labelAgentDownloadDesc.Location = new System.Drawing.Point(0, 173);
            this.labelAgentDownloadDesc.Name = "labelAgentDownloadDesc";
            this.labelAgentDownloadDesc.Size = new System.Drawing.Size(107, 14);
            this.labelAgentDownloadDesc.TabIndex = 10;
            this.labelAgentDownloadDesc.Text = "Agent Download Url:";
            this.labelAgentDownloadDesc.Visible = false;
            // 
            // labelInternetSessionUrl
            // 
            this.labelInternetSessionUrl.AutoEllipsis = true;
            this.labelInternetSessionUrl.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelInternetSessionUrl.Location = new System.Drawing.Point(0, 159);
            this.labelInternetSessionUrl.Name = "labelInternetSessionUrl";
            this.labelInternetSessionUrl.Size = new System.Drawing.Size(183, 14);
            this.labelInternetSessionUrl.TabIndex = 9;
            this.labelInternetSessionUrl.Text = "https://0.0.0.0/...";
            // 
            // labelInternetSessionDesc
            // 
            this.labelInternetSessionDesc.AutoSize = true;
            this.labelInternetSessionDesc.ForeColor = System.Drawing.Color.DarkGray;
            this.labelInternetSessionDesc.Location = new System.Drawing.Point(0, 145);
            this.labelInternetSessionDesc.Name = "labelInternetSessionDesc";
            this.labelInternetSessionDesc.Size = new System.Drawing.Size(104, 14);
            this.labelInternetSessionDesc.TabIndex = 8;
            this.labelInternetSessionDesc.Text = "Internet Session Url:";
            // 
            // buttonEdit
            // 
            this.buttonEdit.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.buttonEdit.Location = new System.Drawing.Point(3, 206);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(108, 25);
            this.buttonEdit.TabIndex = 7;
            this.buttonEdit.Text = "Edit details";
            this.buttonEdit.Click += new System.EventHandler(this.ButtonEdit_Click);
            // 
            // labelCommunicationPort
            // 
            this.labelCommunicationPort.AutoSize = true;
            this.labelCommunicationPort.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelCommunicationPort.Location = new System.Drawing.Point(0, 131);
            this.labelCommunicationPort.Name = "labelCommunicationPort";
            this.labelCommunicationPort.Size = new System.Drawing.Size(31, 14);
            this.labelCommunicationPort.TabIndex = 6;
            this.labelCommunicationPort.Text = "0000";
            // 
            // labelCommunicationDesc
            // 
            this.labelCommunicationDesc.AutoSize = true;
            this.labelCommunicationDesc.ForeColor = System.Drawing.Color.DarkGray;
            this.labelCommunicationDesc.Location = new System.Drawing.Point(0, 117);
            this.labelCommunicationDesc.Name = "labelCommunicationDesc";
            this.labelCommunicationDesc.Size = new System.Drawing.Size(104, 14);
            this.labelCommunicationDesc.TabIndex = 5;
            this.labelCommunicationDesc.Text = "Communication port:";
            // 
            // labelServicePort
            // 
            this.labelServicePort.AutoSize = true;
            this.labelServicePort.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelServicePort.Location = new System.Drawing.Point(0, 103);
            this.labelServicePort.Name = "labelServicePort";
            this.labelServicePort.Size = new System.Drawing.Size(31, 14);
            this.labelServicePort.TabIndex = 4;
            this.labelServicePort.Text = "0000";
            // 
            // labelServiceDesc
            // 
            this.labelServiceDesc.AutoSize = true;
            this.labelServiceDesc.ForeColor = System.Drawing.Color.DarkGray;
            this.labelServiceDesc.Location = new System.Drawing.Point(0, 89);
            this.labelServiceDesc.Name = "labelServiceDesc";
            this.labelServiceDesc.Size = new System.Drawing.Size(69, 14);
            this.labelServiceDesc.TabIndex = 3;
            this.labelServiceDesc.Text = "Service port:";
            // 
            // labelIPAddress
            // 
            this.labelIPAddress.AutoSize = true;
            this.labelIPAddress.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelIPAddress.Location = new System.Drawing.Point(0, 75);
            this.labelIPAddress.Name = "labelIPAddress";
            this.labelIPAddress.Size = new System.Drawing.Size(40, 14);
            this.labelIPAddress.TabIndex = 2;
            this.labelIPAddress.Text = "0.0.0.0";
            // 
            // labelIPAddrDesc
            // 
            this.labelIPAddrDesc.AutoSize = true;
            this.labelIPAddrDesc.ForeColor = System.Drawing.Color.DarkGray;
            this.labelIPAddrDesc.Location = new System.Drawing.Point(0, 61);
            this.labelIPAddrDesc.Name = "labelIPAddrDesc";
            this.labelIPAddrDesc.Size = new System.Drawing.Size(124, 14);
            this.labelIPAddrDesc.TabIndex = 1;
            this.labelIPAddrDesc.Text = "IP address or hostname:";
            // 
            // labelConnectedStatus
            // 
            this.labelConnectedStatus.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelConnectedStatus.ForeColor = System.Drawing.Color.FromArgb(119, 187, 50);
            this.labelConnectedStatus.Location = new System.Drawing.Point(0, 11);
            this.labelConnectedStatus.Name = "labelConnectedStatus";
            this.labelConnectedStatus.Size = new System.Drawing.Size(185, 49);
            this.labelConnectedStatus.TabIndex = 0;
            this.labelConnectedStatus.Text = "Running locally";
            // 
            // buttonTurnOnOff
            // 
            this.buttonTurnOnOff.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.buttonTurnOnOff.Location = new System.Drawing.Point(68, 51);
            this.buttonTurnOnOff.Name = "buttonTurnOnOff";
            this.buttonTurnOnOff.Size = new System.Drawing.Size(108, 25);
            this.buttonTurnOnOff.TabIndex = 19;
            this.buttonTurnOnOff.Text = "Turn On";
            this.buttonTurnOnOff.Click += new System.EventHandler(this.ButtonTurnOnOff_Click);
            this.buttonTurnOnOff.MouseHover += new System.EventHandler(this.ButtonTurnOnOffMouseHover);
            // 
            // buttonConnect
            // 
            this.buttonConnect.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.buttonConnect.Location = new System.Drawing.Point(68, 82);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(180, 25);
            this.buttonConnect.TabIndex = 20;
            this.buttonConnect.Text = "Connect Network Machine";
            this.buttonConnect.Click += new System.EventHandler(this.ButtonConnect_Click);
            this.buttonConnect.MouseHover += new System.EventHandler(this.ButtonConnectMouseHover);
            // 
            // ComponentConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelDisconnected);
            this.Controls.Add(this.panelConnected);
            this.Controls.Add(this.buttonConnect);
            this.Controls.Add(this.buttonTurnOnOff);
            this.Controls.Add(this.iconInfo);
            this.Controls.Add(this.pictureStatus);
            this.Controls.Add(this.labelOr);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.icon);
            this.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Name = "ComponentConfiguration";
            this.Size = new System.Drawing.Size(260, 370);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ComponentConfiguration_Paint);
            this.panelDisconnected.ResumeLayout(false);
            this.panelDisconnected.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconInfo)).EndInit();
            this.panelConnected.ResumeLayout(false);
            this.panelConnected.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.agentUrlPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.internetSesUrlPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.communicationPortPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.servicePortPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ipAdressInfoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel panelDisconnected;
        private System.Windows.Forms.Label labelOff;
        private System.Windows.Forms.PictureBox pictureStatus;
        private System.Windows.Forms.Label labelOr;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.PictureBox icon;
        private System.Windows.Forms.Label labelDescription2;
        private System.Windows.Forms.Label labelDescription1;
        private System.Windows.Forms.PictureBox iconInfo;
        private System.Windows.Forms.Panel panelConnected;
        private System.Windows.Forms.Label labelIPAddress;
        private System.Windows.Forms.Label labelIPAddrDesc;
        private System.Windows.Forms.Label labelConnectedStatus;
        private System.Windows.Forms.Label labelCommunicationPort;
        private System.Windows.Forms.Label labelCommunicationDesc;
        private System.Windows.Forms.Label labelServicePort;
        private System.Windows.Forms.Label labelServiceDesc;
        private Infragistics.Win.Misc.UltraButton buttonEdit;
        private Infragistics.Win.Misc.UltraButton buttonTurnOnOff;
        private Infragistics.Win.Misc.UltraButton buttonConnect;
        private System.Windows.Forms.Label labelInternetSessionUrl;
        private System.Windows.Forms.Label labelInternetSessionDesc;
        private System.Windows.Forms.ToolTip toolTipButton;
        private System.Windows.Forms.PictureBox ipAdressInfoPictureBox;
        private System.Windows.Forms.PictureBox internetSesUrlPictureBox;
        private System.Windows.Forms.PictureBox communicationPortPictureBox;
        private System.Windows.Forms.PictureBox servicePortPictureBox;
        private System.Windows.Forms.PictureBox agentUrlPictureBox;
        private System.Windows.Forms.Label labelAgentDownloadUrl;
        private System.Windows.Forms.Label labelAgentDownloadDesc;
        private System.Windows.Forms.Label labelEditDetails;
    }
}
