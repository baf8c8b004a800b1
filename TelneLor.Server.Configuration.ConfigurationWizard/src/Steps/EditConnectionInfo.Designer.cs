using System.ComponentModel;
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;
using TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    partial class EditConnectionInfo
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditConnectionInfo));
            this.TitlePanel = new System.Windows.Forms.Panel();
            this.InfoIcon = new System.Windows.Forms.PictureBox();
            this.HeaderText = new System.Windows.Forms.Label();
            this.IPAddresPanel = new System.Windows.Forms.Panel();
            this.ipAddressPictureBox = new System.Windows.Forms.PictureBox();
            this.HostValidation = new System.Windows.Forms.Panel();
            this.labelHostValidation = new System.Windows.Forms.Label();
            this.HostPicture = new System.Windows.Forms.PictureBox();
            this.labelIpOrHostnameHint = new System.Windows.Forms.Label();
            this.labelIpOrHostname = new System.Windows.Forms.Label();
            this.textAddressOrHostname = new System.Windows.Forms.TextBox();
            this.CommunicationPortPanel = new System.Windows.Forms.Panel();
            this.communPortPictureBox = new System.Windows.Forms.PictureBox();
            this.CommunicationPortValidation = new System.Windows.Forms.Panel();
            this.labelCommunicationPortValidation = new System.Windows.Forms.Label();
            this.CommunicationPortPicture = new System.Windows.Forms.PictureBox();
            this.labelCommunicationPortHint = new System.Windows.Forms.Label();
            this.labelCommunicationPort = new System.Windows.Forms.Label();
            this.textComunicationPort = new System.Windows.Forms.TextBox();
            this.ServicePortPanel = new System.Windows.Forms.Panel();
            this.servicePortPictureBox = new System.Windows.Forms.PictureBox();
            this.ServicePortValidation = new System.Windows.Forms.Panel();
            this.labelServicePortValidation = new System.Windows.Forms.Label();
            this.ServicePortPicture = new System.Windows.Forms.PictureBox();
            this.labelServicePortHint = new System.Windows.Forms.Label();
            this.labelServicePort = new System.Windows.Forms.Label();
            this.textServicePort = new System.Windows.Forms.TextBox();
            this.toolTipInfo = new System.Windows.Forms.ToolTip(this.components);
            this.panelInternetSessionInfo = new System.Windows.Forms.Panel();
            this.InternetSessionValidation = new System.Windows.Forms.Panel();
            this.layoutSteps = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelFixStepDescription1 = new System.Windows.Forms.Label();
            this.linkFixStep2Help = new System.Windows.Forms.LinkLabel();
            this.labelFixStepNumber1 = new System.Windows.Forms.Label();
            this.labelFixStepNumber2 = new System.Windows.Forms.Label();
            this.labelFixStepDescription2 = new System.Windows.Forms.Label();
            this.linkFixStep1Help = new System.Windows.Forms.LinkLabel();
            this.labelUrlCheckFailedDescription = new System.Windows.Forms.Label();
            this.InternetSessionPictureError = new System.Windows.Forms.PictureBox();
            this.labelUrlCheckFailed = new System.Windows.Forms.Label();
            this.labelSaveDescription = new System.Windows.Forms.Label();
            this.InternetSessionWarning = new System.Windows.Forms.Panel();
            this.labelUrlCheckWarning = new System.Windows.Forms.Label();
            this.labelUrlCheckWarningDescription = new System.Windows.Forms.Label();
            this.IntenetSessionPictureWarning = new System.Windows.Forms.PictureBox();
            this.InternetSessionSuccess = new System.Windows.Forms.Panel();
            this.labelUrlCheckSuccessful = new System.Windows.Forms.Label();
            this.InternetSessionPictureSuccess = new System.Windows.Forms.PictureBox();
            this.TestPanel = new System.Windows.Forms.Panel();
            this.TestSuccessPanel = new System.Windows.Forms.Panel();
            this.labelTestSuccess = new System.Windows.Forms.Label();
            this.TestBoxImg = new System.Windows.Forms.PictureBox();
            this.TestButton = new System.Windows.Forms.Button();
            this.TestFailedPanel = new System.Windows.Forms.Panel();
            this.labelTestFailed = new System.Windows.Forms.Label();
            this.ConnectionFailedPicture = new System.Windows.Forms.PictureBox();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.SaveBtn = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.internetSessionUrlTest = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.InternetSessionUrlTest();
            this.TitlePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.InfoIcon)).BeginInit();
            this.IPAddresPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ipAddressPictureBox)).BeginInit();
            this.HostValidation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HostPicture)).BeginInit();
            this.CommunicationPortPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.communPortPictureBox)).BeginInit();
            this.CommunicationPortValidation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CommunicationPortPicture)).BeginInit();
            this.ServicePortPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.servicePortPictureBox)).BeginInit();
            this.ServicePortValidation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ServicePortPicture)).BeginInit();
            this.panelInternetSessionInfo.SuspendLayout();
            this.InternetSessionValidation.SuspendLayout();
            this.layoutSteps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.InternetSessionPictureError)).BeginInit();
            this.InternetSessionWarning.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IntenetSessionPictureWarning)).BeginInit();
            this.InternetSessionSuccess.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.InternetSessionPictureSuccess)).BeginInit();
            this.TestPanel.SuspendLayout();
            this.TestSuccessPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TestBoxImg)).BeginInit();
            this.TestFailedPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ConnectionFailedPicture)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // TitlePanel
            // 
            this.TitlePanel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.TitlePanel.Controls.Add(this.InfoIcon);
            this.TitlePanel.Controls.Add(this.HeaderText);
            this.TitlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TitlePanel.Location = new System.Drawing.Point(0, 0);
            this.TitlePanel.MinimumSize = new System.Drawing.Size(450, 0);
            this.TitlePanel.Name = "TitlePanel";
            this.TitlePanel.Size = new System.Drawing.Size(771, 70);
            this.TitlePanel.TabIndex = 2;
            // 
            // InfoIcon
            // 
            this.InfoIcon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.InfoIcon.Cursor = System.Windows.Forms.Cursors.Hand;
            this.InfoIcon.Location = new System.Drawing.Point(748, 19);
            this.InfoIcon.Name = "InfoIcon";
            this.InfoIcon.Size = new System.Drawing.Size(17, 17);
            this.InfoIcon.TabIndex = 1;
            this.InfoIcon.TabStop = false;
            this.InfoIcon.Click += new System.EventHandler(this.InfoIcon_Click);
            this.InfoIcon.MouseHover += new System.EventHandler(this.InfoIcon_MouseHover);
            // 
            // HeaderText
            // 
            this.HeaderText.AutoSize = true;
            this.HeaderText.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HeaderText.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.HeaderText.Location = new System.Drawing.Point(16, 18);
            this.HeaderText.Name = "HeaderText";
            this.HeaderText.Size = new System.Drawing.Size(262, 18);
            this.HeaderText.TabIndex = 0;
            this.HeaderText.Text = "Edit Internet Proxy connection details";
            // 
            // IPAddresPanel
            // 
            this.IPAddresPanel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.IPAddresPanel.Controls.Add(this.ipAddressPictureBox);
            this.IPAddresPanel.Controls.Add(this.HostValidation);
            this.IPAddresPanel.Controls.Add(this.labelIpOrHostnameHint);
            this.IPAddresPanel.Controls.Add(this.labelIpOrHostname);
            this.IPAddresPanel.Controls.Add(this.textAddressOrHostname);
            this.IPAddresPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.IPAddresPanel.Location = new System.Drawing.Point(0, 70);
            this.IPAddresPanel.Name = "IPAddresPanel";
            this.IPAddresPanel.Size = new System.Drawing.Size(771, 70);
            this.IPAddresPanel.TabIndex = 3;
            // 
            // ipAddressPictureBox
            // 
            this.ipAddressPictureBox.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.info_icon12x12;
            this.ipAddressPictureBox.Location = new System.Drawing.Point(177, 10);
            this.ipAddressPictureBox.Name = "ipAddressPictureBox";
            this.ipAddressPictureBox.Size = new System.Drawing.Size(12, 12);
            this.ipAddressPictureBox.TabIndex = 5;
            this.ipAddressPictureBox.TabStop = false;
            this.ipAddressPictureBox.MouseEnter += new System.EventHandler(this.IpAddressPictureBox_MouseEnter);
            // 
            // HostValidation
            // 
            this.HostValidation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.HostValidation.Controls.Add(this.labelHostValidation);
            this.HostValidation.Controls.Add(this.HostPicture);
            this.HostValidation.Location = new System.Drawing.Point(397, 0);
            this.HostValidation.Name = "HostValidation";
            this.HostValidation.Size = new System.Drawing.Size(361, 70);
            this.HostValidation.TabIndex = 4;
            // 
            // labelHostValidation
            // 
            this.labelHostValidation.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelHostValidation.ForeColor = System.Drawing.Color.IndianRed;
            this.labelHostValidation.Location = new System.Drawing.Point(28, 25);
            this.labelHostValidation.Name = "labelHostValidation";
            this.labelHostValidation.Size = new System.Drawing.Size(283, 30);
            this.labelHostValidation.TabIndex = 1;
            this.labelHostValidation.Text = "Could not connect to specified IP Address or hostname. Please enter valid connect" +
    "ion details.";
            // 
            // HostPicture
            // 
            this.HostPicture.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.error_icon16x16;
            this.HostPicture.Location = new System.Drawing.Point(8, 25);
            this.HostPicture.Name = "HostPicture";
            this.HostPicture.Size = new System.Drawing.Size(16, 16);
            this.HostPicture.TabIndex = 0;
            this.HostPicture.TabStop = false;
            // 
            // labelIpOrHostnameHint
            // 
            this.labelIpOrHostnameHint.AutoSize = true;
            this.labelIpOrHostnameHint.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelIpOrHostnameHint.Location = new System.Drawing.Point(25, 46);
            this.labelIpOrHostnameHint.Name = "labelIpOrHostnameHint";
            this.labelIpOrHostnameHint.Size = new System.Drawing.Size(222, 14);
            this.labelIpOrHostnameHint.TabIndex = 2;
            this.labelIpOrHostnameHint.Text = "Enter valid IPv4 or IPv6 address or hostname";
            // 
            // labelIpOrHostname
            // 
            this.labelIpOrHostname.AutoSize = true;
            this.labelIpOrHostname.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelIpOrHostname.Location = new System.Drawing.Point(25, 7);
            this.labelIpOrHostname.Name = "labelIpOrHostname";
            this.labelIpOrHostname.Size = new System.Drawing.Size(147, 15);
            this.labelIpOrHostname.TabIndex = 1;
            this.labelIpOrHostname.Text = "IP Address or hostname:";
            // 
            // textAddressOrHostname
            // 
            this.textAddressOrHostname.Location = new System.Drawing.Point(25, 25);
            this.textAddressOrHostname.Name = "textAddressOrHostname";
            this.textAddressOrHostname.Size = new System.Drawing.Size(187, 20);
            this.textAddressOrHostname.TabIndex = 0;
            // 
            // CommunicationPortPanel
            // 
            this.CommunicationPortPanel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.CommunicationPortPanel.Controls.Add(this.communPortPictureBox);
            this.CommunicationPortPanel.Controls.Add(this.CommunicationPortValidation);
            this.CommunicationPortPanel.Controls.Add(this.labelCommunicationPortHint);
            this.CommunicationPortPanel.Controls.Add(this.labelCommunicationPort);
            this.CommunicationPortPanel.Controls.Add(this.textComunicationPort);
            this.CommunicationPortPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.CommunicationPortPanel.Location = new System.Drawing.Point(0, 140);
            this.CommunicationPortPanel.Name = "CommunicationPortPanel";
            this.CommunicationPortPanel.Size = new System.Drawing.Size(771, 70);
            this.CommunicationPortPanel.TabIndex = 4;
            // 
            // communPortPictureBox
            // 
            this.communPortPictureBox.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.info_icon12x12;
            this.communPortPictureBox.Location = new System.Drawing.Point(154, 10);
            this.communPortPictureBox.Name = "communPortPictureBox";
            this.communPortPictureBox.Size = new System.Drawing.Size(12, 12);
            this.communPortPictureBox.TabIndex = 6;
            this.communPortPictureBox.TabStop = false;
            this.communPortPictureBox.MouseEnter += new System.EventHandler(this.CommunPortPictureBox_MouseEnter);
            // 
            // CommunicationPortValidation
            // 
            this.CommunicationPortValidation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CommunicationPortValidation.Controls.Add(this.labelCommunicationPortValidation);
            this.CommunicationPortValidation.Controls.Add(this.CommunicationPortPicture);
            this.CommunicationPortValidation.Location = new System.Drawing.Point(397, 0);
            this.CommunicationPortValidation.Name = "CommunicationPortValidation";
            this.CommunicationPortValidation.Size = new System.Drawing.Size(361, 70);
            this.CommunicationPortValidation.TabIndex = 3;
            // 
            // labelCommunicationPortValidation
            // 
            this.labelCommunicationPortValidation.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelCommunicationPortValidation.ForeColor = System.Drawing.Color.IndianRed;
            this.labelCommunicationPortValidation.Location = new System.Drawing.Point(28, 27);
            this.labelCommunicationPortValidation.Name = "labelCommunicationPortValidation";
            this.labelCommunicationPortValidation.Size = new System.Drawing.Size(283, 33);
            this.labelCommunicationPortValidation.TabIndex = 1;
            this.labelCommunicationPortValidation.Text = "Could not connect to specified port. Please enter valid port or check port availab" +
    "ility.";
            // 
            // CommunicationPortPicture
            // 
            this.CommunicationPortPicture.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.error_icon16x16;
            this.CommunicationPortPicture.Location = new System.Drawing.Point(8, 27);
            this.CommunicationPortPicture.Name = "CommunicationPortPicture";
            this.CommunicationPortPicture.Size = new System.Drawing.Size(16, 16);
            this.CommunicationPortPicture.TabIndex = 0;
            this.CommunicationPortPicture.TabStop = false;
            // 
            // labelCommunicationPortHint
            // 
            this.labelCommunicationPortHint.AutoSize = true;
            this.labelCommunicationPortHint.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelCommunicationPortHint.Location = new System.Drawing.Point(25, 46);
            this.labelCommunicationPortHint.Name = "labelCommunicationPortHint";
            this.labelCommunicationPortHint.Size = new System.Drawing.Size(93, 14);
            this.labelCommunicationPortHint.TabIndex = 5;
            this.labelCommunicationPortHint.Text = "Default port: 6133";
            // 
            // labelCommunicationPort
            // 
            this.labelCommunicationPort.AutoSize = true;
            this.labelCommunicationPort.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelCommunicationPort.Location = new System.Drawing.Point(25, 7);
            this.labelCommunicationPort.Name = "labelCommunicationPort";
            this.labelCommunicationPort.Size = new System.Drawing.Size(125, 15);
            this.labelCommunicationPort.TabIndex = 4;
            this.labelCommunicationPort.Text = "Communication port:";
            // 
            // textComunicationPort
            // 
            this.textComunicationPort.Location = new System.Drawing.Point(25, 25);
            this.textComunicationPort.Name = "textComunicationPort";
            this.textComunicationPort.Size = new System.Drawing.Size(187, 20);
            this.textComunicationPort.TabIndex = 3;
            this.textComunicationPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Ports_KeyPress);
            // 
            // ServicePortPanel
            // 
            this.ServicePortPanel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ServicePortPanel.Controls.Add(this.servicePortPictureBox);
            this.ServicePortPanel.Controls.Add(this.ServicePortValidation);
            this.ServicePortPanel.Controls.Add(this.labelServicePortHint);
            this.ServicePortPanel.Controls.Add(this.labelServicePort);
            this.ServicePortPanel.Controls.Add(this.textServicePort);
            this.ServicePortPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ServicePortPanel.Location = new System.Drawing.Point(0, 210);
            this.ServicePortPanel.Name = "ServicePortPanel";
            this.ServicePortPanel.Size = new System.Drawing.Size(771, 70);
            this.ServicePortPanel.TabIndex = 5;
            // 
            // servicePortPictureBox
            // 
            this.servicePortPictureBox.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.info_icon12x12;
            this.servicePortPictureBox.Location = new System.Drawing.Point(108, 9);
            this.servicePortPictureBox.Name = "servicePortPictureBox";
            this.servicePortPictureBox.Size = new System.Drawing.Size(12, 12);
            this.servicePortPictureBox.TabIndex = 16;
            this.servicePortPictureBox.TabStop = false;
            this.servicePortPictureBox.MouseEnter += new System.EventHandler(this.ServicePortPictureBox_MouseEnter);
            // 
            // ServicePortValidation
            // 
            this.ServicePortValidation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ServicePortValidation.Controls.Add(this.labelServicePortValidation);
            this.ServicePortValidation.Controls.Add(this.ServicePortPicture);
            this.ServicePortValidation.Location = new System.Drawing.Point(397, 0);
            this.ServicePortValidation.Name = "ServicePortValidation";
            this.ServicePortValidation.Size = new System.Drawing.Size(361, 70);
            this.ServicePortValidation.TabIndex = 15;
            // 
            // labelServicePortValidation
            // 
            this.labelServicePortValidation.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.labelServicePortValidation.ForeColor = System.Drawing.Color.IndianRed;
            this.labelServicePortValidation.Location = new System.Drawing.Point(28, 26);
            this.labelServicePortValidation.Name = "labelServicePortValidation";
            this.labelServicePortValidation.Size = new System.Drawing.Size(283, 33);
            this.labelServicePortValidation.TabIndex = 1;
            this.labelServicePortValidation.Text = "Could not connect to specified port. Please enter valid port or check port availab" +
    "ility.";
            // 
            // ServicePortPicture
            // 
            this.ServicePortPicture.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.error_icon16x16;
            this.ServicePortPicture.Location = new System.Drawing.Point(8, 26);
            this.ServicePortPicture.Name = "ServicePortPicture";
            this.ServicePortPicture.Size = new System.Drawing.Size(16, 16);
            this.ServicePortPicture.TabIndex = 0;
            this.ServicePortPicture.TabStop = false;
            // 
            // labelServicePortHint
            // 
            this.labelServicePortHint.AutoSize = true;
            this.labelServicePortHint.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelServicePortHint.Location = new System.Drawing.Point(24, 45);
            this.labelServicePortHint.Name = "labelServicePortHint";
            this.labelServicePortHint.Size = new System.Drawing.Size(93, 14);
            this.labelServicePortHint.TabIndex = 8;
            this.labelServicePortHint.Text = "Default port: 6132";
            // 
            // labelServicePort
            // 
            this.labelServicePort.AutoSize = true;
            this.labelServicePort.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelServicePort.Location = new System.Drawing.Point(24, 6);
            this.labelServicePort.Name = "labelServicePort";
            this.labelServicePort.Size = new System.Drawing.Size(79, 15);
            this.labelServicePort.TabIndex = 7;
            this.labelServicePort.Text = "Service port:";
            // 
            // textServicePort
            // 
            this.textServicePort.BackColor = System.Drawing.SystemColors.Window;
            this.textServicePort.Location = new System.Drawing.Point(25, 24);
            this.textServicePort.Name = "textServicePort";
            this.textServicePort.Size = new System.Drawing.Size(188, 20);
            this.textServicePort.TabIndex = 6;
            this.textServicePort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Ports_KeyPress);
            // 
            // panelInternetSessionInfo
            // 
            this.panelInternetSessionInfo.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelInternetSessionInfo.Controls.Add(this.internetSessionUrlTest);
            this.panelInternetSessionInfo.Controls.Add(this.InternetSessionValidation);
            this.panelInternetSessionInfo.Controls.Add(this.InternetSessionWarning);
            this.panelInternetSessionInfo.Controls.Add(this.InternetSessionSuccess);
            this.panelInternetSessionInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelInternetSessionInfo.Location = new System.Drawing.Point(0, 280);
            this.panelInternetSessionInfo.Name = "panelInternetSessionInfo";
            this.panelInternetSessionInfo.Size = new System.Drawing.Size(771, 301);
            this.panelInternetSessionInfo.TabIndex = 6;
            // 
            // InternetSessionValidation
            // 
            this.InternetSessionValidation.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(241)))), ((int)(((byte)(248)))));
            this.InternetSessionValidation.Controls.Add(this.layoutSteps);
            this.InternetSessionValidation.Controls.Add(this.labelUrlCheckFailedDescription);
            this.InternetSessionValidation.Controls.Add(this.InternetSessionPictureError);
            this.InternetSessionValidation.Controls.Add(this.labelUrlCheckFailed);
            this.InternetSessionValidation.Controls.Add(this.labelSaveDescription);
            this.InternetSessionValidation.Location = new System.Drawing.Point(389, 13);
            this.InternetSessionValidation.Name = "InternetSessionValidation";
            this.InternetSessionValidation.Size = new System.Drawing.Size(361, 284);
            this.InternetSessionValidation.TabIndex = 33;
            // 
            // layoutSteps
            // 
            this.layoutSteps.ColumnCount = 2;
            this.layoutSteps.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.layoutSteps.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.layoutSteps.Controls.Add(this.label3, 0, 5);
            this.layoutSteps.Controls.Add(this.labelFixStepDescription1, 1, 0);
            this.layoutSteps.Controls.Add(this.linkFixStep2Help, 1, 3);
            this.layoutSteps.Controls.Add(this.labelFixStepNumber1, 0, 0);
            this.layoutSteps.Controls.Add(this.labelFixStepNumber2, 0, 2);
            this.layoutSteps.Controls.Add(this.labelFixStepDescription2, 1, 2);
            this.layoutSteps.Controls.Add(this.linkFixStep1Help, 1, 1);
            this.layoutSteps.Controls.Add(this.label4, 1, 5);
            this.layoutSteps.Controls.Add(this.label1, 1, 4);
            this.layoutSteps.Controls.Add(this.label2, 0, 4);
            this.layoutSteps.Location = new System.Drawing.Point(31, 85);
            this.layoutSteps.Name = "layoutSteps";
            this.layoutSteps.RowCount = 6;
            this.layoutSteps.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.layoutSteps.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.layoutSteps.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.layoutSteps.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.layoutSteps.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.layoutSteps.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.layoutSteps.Size = new System.Drawing.Size(327, 170);
            this.layoutSteps.TabIndex = 33;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.IndianRed;
            this.label2.Location = new System.Drawing.Point(3, 113);
            this.label2.Margin = new System.Windows.Forms.Padding(3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(16, 29);
            this.label2.TabIndex = 42;
            this.label2.Text = "3.";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.IndianRed;
            this.label1.Location = new System.Drawing.Point(25, 113);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(294, 29);
            this.label1.TabIndex = 41;
            this.label1.Text = "Make sure the Internet Session URL does not contain invalid characters";
            // 
            // labelFixStepDescription1
            // 
            this.labelFixStepDescription1.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelFixStepDescription1.ForeColor = System.Drawing.Color.IndianRed;
            this.labelFixStepDescription1.Location = new System.Drawing.Point(25, 3);
            this.labelFixStepDescription1.Margin = new System.Windows.Forms.Padding(3);
            this.labelFixStepDescription1.Name = "labelFixStepDescription1";
            this.labelFixStepDescription1.Size = new System.Drawing.Size(264, 29);
            this.labelFixStepDescription1.TabIndex = 33;
            this.labelFixStepDescription1.Text = "Make sure the internet Session URL is configured properly and is accessible from " +
    "the Internet.";
            // 
            // linkFixStep2Help
            // 
            this.linkFixStep2Help.AutoSize = true;
            this.linkFixStep2Help.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.linkFixStep2Help.LinkColor = System.Drawing.Color.DodgerBlue;
            this.linkFixStep2Help.Location = new System.Drawing.Point(25, 93);
            this.linkFixStep2Help.Margin = new System.Windows.Forms.Padding(3);
            this.linkFixStep2Help.Name = "linkFixStep2Help";
            this.linkFixStep2Help.Size = new System.Drawing.Size(160, 14);
            this.linkFixStep2Help.TabIndex = 36;
            this.linkFixStep2Help.TabStop = true;
            this.linkFixStep2Help.Text = "» Help me with Firewall settings";
            this.linkFixStep2Help.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkFixStep2Help_LinkClicked);
            // 
            // labelFixStepNumber1
            // 
            this.labelFixStepNumber1.AutoSize = true;
            this.labelFixStepNumber1.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelFixStepNumber1.ForeColor = System.Drawing.Color.IndianRed;
            this.labelFixStepNumber1.Location = new System.Drawing.Point(3, 3);
            this.labelFixStepNumber1.Margin = new System.Windows.Forms.Padding(3);
            this.labelFixStepNumber1.Name = "labelFixStepNumber1";
            this.labelFixStepNumber1.Size = new System.Drawing.Size(16, 14);
            this.labelFixStepNumber1.TabIndex = 39;
            this.labelFixStepNumber1.Text = "1.";
            // 
            // labelFixStepNumber2
            // 
            this.labelFixStepNumber2.AutoSize = true;
            this.labelFixStepNumber2.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelFixStepNumber2.ForeColor = System.Drawing.Color.IndianRed;
            this.labelFixStepNumber2.Location = new System.Drawing.Point(3, 58);
            this.labelFixStepNumber2.Margin = new System.Windows.Forms.Padding(3);
            this.labelFixStepNumber2.Name = "labelFixStepNumber2";
            this.labelFixStepNumber2.Size = new System.Drawing.Size(16, 14);
            this.labelFixStepNumber2.TabIndex = 40;
            this.labelFixStepNumber2.Text = "2.";
            // 
            // labelFixStepDescription2
            // 
            this.labelFixStepDescription2.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelFixStepDescription2.ForeColor = System.Drawing.Color.IndianRed;
            this.labelFixStepDescription2.Location = new System.Drawing.Point(25, 58);
            this.labelFixStepDescription2.Margin = new System.Windows.Forms.Padding(3);
            this.labelFixStepDescription2.Name = "labelFixStepDescription2";
            this.labelFixStepDescription2.Size = new System.Drawing.Size(264, 29);
            this.labelFixStepDescription2.TabIndex = 34;
            this.labelFixStepDescription2.Text = "Change your Firewall settings to allow connection to the Internet Session URL";
            // 
            // linkFixStep1Help
            // 
            this.linkFixStep1Help.AutoSize = true;
            this.linkFixStep1Help.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.linkFixStep1Help.LinkColor = System.Drawing.Color.DodgerBlue;
            this.linkFixStep1Help.Location = new System.Drawing.Point(25, 38);
            this.linkFixStep1Help.Margin = new System.Windows.Forms.Padding(3);
            this.linkFixStep1Help.Name = "linkFixStep1Help";
            this.linkFixStep1Help.Size = new System.Drawing.Size(107, 14);
            this.linkFixStep1Help.TabIndex = 35;
            this.linkFixStep1Help.TabStop = true;
            this.linkFixStep1Help.Text = "» Help me set this up";
            this.linkFixStep1Help.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkFixStep1Help_LinkClicked);
            // 
            // labelUrlCheckFailedDescription
            // 
            this.labelUrlCheckFailedDescription.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelUrlCheckFailedDescription.ForeColor = System.Drawing.Color.IndianRed;
            this.labelUrlCheckFailedDescription.Location = new System.Drawing.Point(28, 39);
            this.labelUrlCheckFailedDescription.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelUrlCheckFailedDescription.Name = "labelUrlCheckFailedDescription";
            this.labelUrlCheckFailedDescription.Size = new System.Drawing.Size(323, 43);
            this.labelUrlCheckFailedDescription.TabIndex = 32;
            this.labelUrlCheckFailedDescription.Text = "End users outside the network will not be able to join an Internet Session. Within" +
    " the same network, and users will be able to join an Internet Session.";
            // 
            // InternetSessionPictureError
            // 
            this.InternetSessionPictureError.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.error_icon16x16;
            this.InternetSessionPictureError.Location = new System.Drawing.Point(8, 6);
            this.InternetSessionPictureError.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.InternetSessionPictureError.Name = "InternetSessionPictureError";
            this.InternetSessionPictureError.Size = new System.Drawing.Size(16, 16);
            this.InternetSessionPictureError.TabIndex = 31;
            this.InternetSessionPictureError.TabStop = false;
            // 
            // labelUrlCheckFailed
            // 
            this.labelUrlCheckFailed.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelUrlCheckFailed.ForeColor = System.Drawing.Color.IndianRed;
            this.labelUrlCheckFailed.Location = new System.Drawing.Point(28, 7);
            this.labelUrlCheckFailed.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelUrlCheckFailed.Name = "labelUrlCheckFailed";
            this.labelUrlCheckFailed.Size = new System.Drawing.Size(302, 32);
            this.labelUrlCheckFailed.TabIndex = 30;
            this.labelUrlCheckFailed.Text = "Internet Session URL is invalid or is not accessible from Internet";
            // 
            // labelSaveDescription
            // 
            this.labelSaveDescription.AutoSize = true;
            this.labelSaveDescription.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelSaveDescription.Location = new System.Drawing.Point(28, 261);
            this.labelSaveDescription.Margin = new System.Windows.Forms.Padding(3);
            this.labelSaveDescription.Name = "labelSaveDescription";
            this.labelSaveDescription.Size = new System.Drawing.Size(322, 14);
            this.labelSaveDescription.TabIndex = 41;
            this.labelSaveDescription.Text = "Click Save to continue without verifying the Internet Session URL.";
            // 
            // InternetSessionWarning
            // 
            this.InternetSessionWarning.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(241)))), ((int)(((byte)(248)))));
            this.InternetSessionWarning.Controls.Add(this.labelUrlCheckWarning);
            this.InternetSessionWarning.Controls.Add(this.labelUrlCheckWarningDescription);
            this.InternetSessionWarning.Controls.Add(this.IntenetSessionPictureWarning);
            this.InternetSessionWarning.Location = new System.Drawing.Point(389, 13);
            this.InternetSessionWarning.Name = "InternetSessionWarning";
            this.InternetSessionWarning.Size = new System.Drawing.Size(361, 284);
            this.InternetSessionWarning.TabIndex = 34;
            // 
            // labelUrlCheckWarning
            // 
            this.labelUrlCheckWarning.AutoSize = true;
            this.labelUrlCheckWarning.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.labelUrlCheckWarning.Location = new System.Drawing.Point(28, 31);
            this.labelUrlCheckWarning.Name = "labelUrlCheckWarning";
            this.labelUrlCheckWarning.Size = new System.Drawing.Size(163, 14);
            this.labelUrlCheckWarning.TabIndex = 3;
            this.labelUrlCheckWarning.Text = "Internet Session verification";
            // 
            // labelUrlCheckWarningDescription
            // 
            this.labelUrlCheckWarningDescription.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelUrlCheckWarningDescription.Location = new System.Drawing.Point(28, 53);
            this.labelUrlCheckWarningDescription.Name = "labelUrlCheckWarningDescription";
            this.labelUrlCheckWarningDescription.Size = new System.Drawing.Size(308, 60);
            this.labelUrlCheckWarningDescription.TabIndex = 2;
            this.labelUrlCheckWarningDescription.Text = resources.GetString("labelUrlCheckWarningDescription.Text");
            // 
            // IntenetSessionPictureWarning
            // 
            this.IntenetSessionPictureWarning.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.warning_icon16x16;
            this.IntenetSessionPictureWarning.Location = new System.Drawing.Point(8, 29);
            this.IntenetSessionPictureWarning.Name = "IntenetSessionPictureWarning";
            this.IntenetSessionPictureWarning.Size = new System.Drawing.Size(16, 16);
            this.IntenetSessionPictureWarning.TabIndex = 1;
            this.IntenetSessionPictureWarning.TabStop = false;
            // 
            // InternetSessionSuccess
            // 
            this.InternetSessionSuccess.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(241)))), ((int)(((byte)(248)))));
            this.InternetSessionSuccess.Controls.Add(this.labelUrlCheckSuccessful);
            this.InternetSessionSuccess.Controls.Add(this.InternetSessionPictureSuccess);
            this.InternetSessionSuccess.Location = new System.Drawing.Point(389, 13);
            this.InternetSessionSuccess.Name = "InternetSessionSuccess";
            this.InternetSessionSuccess.Size = new System.Drawing.Size(361, 255);
            this.InternetSessionSuccess.TabIndex = 35;
            // 
            // labelUrlCheckSuccessful
            // 
            this.labelUrlCheckSuccessful.AutoSize = true;
            this.labelUrlCheckSuccessful.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.labelUrlCheckSuccessful.ForeColor = System.Drawing.Color.ForestGreen;
            this.labelUrlCheckSuccessful.Location = new System.Drawing.Point(28, 31);
            this.labelUrlCheckSuccessful.Name = "labelUrlCheckSuccessful";
            this.labelUrlCheckSuccessful.Size = new System.Drawing.Size(168, 14);
            this.labelUrlCheckSuccessful.TabIndex = 4;
            this.labelUrlCheckSuccessful.Text = "Internet Session URL verified";
            // 
            // InternetSessionPictureSuccess
            // 
            this.InternetSessionPictureSuccess.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.okay_icon16x16;
            this.InternetSessionPictureSuccess.Location = new System.Drawing.Point(8, 29);
            this.InternetSessionPictureSuccess.Name = "InternetSessionPictureSuccess";
            this.InternetSessionPictureSuccess.Size = new System.Drawing.Size(16, 16);
            this.InternetSessionPictureSuccess.TabIndex = 2;
            this.InternetSessionPictureSuccess.TabStop = false;
            // 
            // TestPanel
            // 
            this.TestPanel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.TestPanel.Controls.Add(this.TestSuccessPanel);
            this.TestPanel.Controls.Add(this.TestButton);
            this.TestPanel.Controls.Add(this.TestFailedPanel);
            this.TestPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TestPanel.Location = new System.Drawing.Point(0, 581);
            this.TestPanel.Name = "TestPanel";
            this.TestPanel.Size = new System.Drawing.Size(771, 70);
            this.TestPanel.TabIndex = 9;
            // 
            // TestSuccessPanel
            // 
            this.TestSuccessPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TestSuccessPanel.Controls.Add(this.labelTestSuccess);
            this.TestSuccessPanel.Controls.Add(this.TestBoxImg);
            this.TestSuccessPanel.Location = new System.Drawing.Point(397, 0);
            this.TestSuccessPanel.Name = "TestSuccessPanel";
            this.TestSuccessPanel.Size = new System.Drawing.Size(361, 70);
            this.TestSuccessPanel.TabIndex = 1;
            // 
            // labelTestSuccess
            // 
            this.labelTestSuccess.AutoSize = true;
            this.labelTestSuccess.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelTestSuccess.ForeColor = System.Drawing.Color.ForestGreen;
            this.labelTestSuccess.Location = new System.Drawing.Point(28, 26);
            this.labelTestSuccess.Name = "labelTestSuccess";
            this.labelTestSuccess.Size = new System.Drawing.Size(81, 14);
            this.labelTestSuccess.TabIndex = 1;
            this.labelTestSuccess.Text = "Test Success";
            // 
            // TestBoxImg
            // 
            this.TestBoxImg.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.okay_icon16x16;
            this.TestBoxImg.Location = new System.Drawing.Point(8, 25);
            this.TestBoxImg.Name = "TestBoxImg";
            this.TestBoxImg.Size = new System.Drawing.Size(16, 16);
            this.TestBoxImg.TabIndex = 0;
            this.TestBoxImg.TabStop = false;
            // 
            // TestButton
            // 
            this.TestButton.Location = new System.Drawing.Point(21, 21);
            this.TestButton.Name = "TestButton";
            this.TestButton.Size = new System.Drawing.Size(96, 23);
            this.TestButton.TabIndex = 0;
            this.TestButton.Text = "Test connection";
            this.TestButton.UseVisualStyleBackColor = true;
            this.TestButton.Click += new System.EventHandler(this.TestButton_Click);
            // 
            // TestFailedPanel
            // 
            this.TestFailedPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TestFailedPanel.Controls.Add(this.labelTestFailed);
            this.TestFailedPanel.Controls.Add(this.ConnectionFailedPicture);
            this.TestFailedPanel.Location = new System.Drawing.Point(397, 0);
            this.TestFailedPanel.Name = "TestFailedPanel";
            this.TestFailedPanel.Size = new System.Drawing.Size(292, 70);
            this.TestFailedPanel.TabIndex = 2;
            // 
            // labelTestFailed
            // 
            this.labelTestFailed.AutoSize = true;
            this.labelTestFailed.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.labelTestFailed.ForeColor = System.Drawing.Color.IndianRed;
            this.labelTestFailed.Location = new System.Drawing.Point(28, 26);
            this.labelTestFailed.Name = "labelTestFailed";
            this.labelTestFailed.Size = new System.Drawing.Size(67, 14);
            this.labelTestFailed.TabIndex = 1;
            this.labelTestFailed.Text = "Test failed.";
            // 
            // ConnectionFailedPicture
            // 
            this.ConnectionFailedPicture.Image = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.error_icon16x16;
            this.ConnectionFailedPicture.Location = new System.Drawing.Point(8, 25);
            this.ConnectionFailedPicture.Name = "ConnectionFailedPicture";
            this.ConnectionFailedPicture.Size = new System.Drawing.Size(16, 16);
            this.ConnectionFailedPicture.TabIndex = 0;
            this.ConnectionFailedPicture.TabStop = false;
            // 
            // panelButtons
            // 
            this.panelButtons.BackColor = System.Drawing.SystemColors.Menu;
            this.panelButtons.Controls.Add(this.CancelBtn);
            this.panelButtons.Controls.Add(this.SaveBtn);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelButtons.Location = new System.Drawing.Point(0, 651);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(771, 44);
            this.panelButtons.TabIndex = 10;
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(683, 9);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 23);
            this.CancelBtn.TabIndex = 1;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // SaveBtn
            // 
            this.SaveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.SaveBtn.Location = new System.Drawing.Point(597, 9);
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.Size = new System.Drawing.Size(75, 23);
            this.SaveBtn.TabIndex = 0;
            this.SaveBtn.Text = "Save";
            this.SaveBtn.UseVisualStyleBackColor = true;
            this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.IndianRed;
            this.label3.Location = new System.Drawing.Point(3, 148);
            this.label3.Margin = new System.Windows.Forms.Padding(3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(16, 22);
            this.label3.TabIndex = 43;
            this.label3.Text = "4.";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.IndianRed;
            this.label4.Location = new System.Drawing.Point(25, 148);
            this.label4.Margin = new System.Windows.Forms.Padding(3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(294, 22);
            this.label4.TabIndex = 41;
            this.label4.Text = "Make sure the Internet Session URL protocol is HTTPs";
            // 
            // internetSessionUrlTest
            // 
            this.internetSessionUrlTest.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(241)))), ((int)(((byte)(248)))));
            this.internetSessionUrlTest.HelpSetInternetSessionUrlLink = null;
            this.internetSessionUrlTest.InfoIconVisible = true;
            this.internetSessionUrlTest.InternetSessionUrl = "";
            this.internetSessionUrlTest.InternetSessionUrlOverrideOption = null;
            this.internetSessionUrlTest.Location = new System.Drawing.Point(12, 13);
            this.internetSessionUrlTest.Name = "internetSessionUrlTest";
            this.internetSessionUrlTest.OptionDontTestDescription = "I understand the Internet Session URL will not be verified and end users will not" +
    " be able to join the Internet Session. I will run the Configuration Wizard later" +
    ".";
            this.internetSessionUrlTest.OptionDontTestText = "I do not want to test the Internet Session URL (skip this step)";
            this.internetSessionUrlTest.OptionTestDescription = "I understand this will send current URL to an external server to verify the URL i" +
    "s accessible from the Internet.";
            this.internetSessionUrlTest.OptionTestText = "I want to test the Internet Session URL";
            this.internetSessionUrlTest.Size = new System.Drawing.Size(380, 284);
            this.internetSessionUrlTest.TabIndex = 0;
            this.internetSessionUrlTest.TestConnectionOption = TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.TestConnectionOption.Test;
            this.internetSessionUrlTest.WhyTestConnectionLinkVisible = true;
            // 
            // EditConnectionInfo
            // 
            this.AcceptButton = this.SaveBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(771, 695);
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.TestPanel);
            this.Controls.Add(this.panelInternetSessionInfo);
            this.Controls.Add(this.ServicePortPanel);
            this.Controls.Add(this.CommunicationPortPanel);
            this.Controls.Add(this.IPAddresPanel);
            this.Controls.Add(this.TitlePanel);
            this.MinimumSize = new System.Drawing.Size(779, 362);
            this.Name = "EditConnectionInfo";
            this.ShowIcon = false;
            this.TitlePanel.ResumeLayout(false);
            this.TitlePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.InfoIcon)).EndInit();
            this.IPAddresPanel.ResumeLayout(false);
            this.IPAddresPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ipAddressPictureBox)).EndInit();
            this.HostValidation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.HostPicture)).EndInit();
            this.CommunicationPortPanel.ResumeLayout(false);
            this.CommunicationPortPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.communPortPictureBox)).EndInit();
            this.CommunicationPortValidation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.CommunicationPortPicture)).EndInit();
            this.ServicePortPanel.ResumeLayout(false);
            this.ServicePortPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.servicePortPictureBox)).EndInit();
            this.ServicePortValidation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ServicePortPicture)).EndInit();
            this.panelInternetSessionInfo.ResumeLayout(false);
            this.InternetSessionValidation.ResumeLayout(false);
            this.InternetSessionValidation.PerformLayout();
            this.layoutSteps.ResumeLayout(false);
            this.layoutSteps.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.InternetSessionPictureError)).EndInit();
            this.InternetSessionWarning.ResumeLayout(false);
            this.InternetSessionWarning.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IntenetSessionPictureWarning)).EndInit();
            this.InternetSessionSuccess.ResumeLayout(false);
            this.InternetSessionSuccess.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.InternetSessionPictureSuccess)).EndInit();
            this.TestPanel.ResumeLayout(false);
            this.TestSuccessPanel.ResumeLayout(false);
            this.TestSuccessPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TestBoxImg)).EndInit();
            this.TestFailedPanel.ResumeLayout(false);
            this.TestFailedPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ConnectionFailedPicture)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Panel TitlePanel;
        private Label HeaderText;
        private PictureBox InfoIcon;
        private Panel IPAddresPanel;
        private Label labelIpOrHostnameHint;
        private Label labelIpOrHostname;
        private TextBox textAddressOrHostname;
        private Panel CommunicationPortPanel;
        private Label labelCommunicationPortHint;
        private Label labelCommunicationPort;
        private TextBox textComunicationPort;
        private Panel ServicePortPanel;
        private Label labelServicePortHint;
        private Label labelServicePort;
        private TextBox textServicePort;
        private Panel CommunicationPortValidation;
        private Label labelCommunicationPortValidation;
        private PictureBox CommunicationPortPicture;
        private Panel ServicePortValidation;
        private Label labelServicePortValidation;
        private PictureBox ServicePortPicture;
        private Panel HostValidation;
        private Label labelHostValidation;
        private PictureBox HostPicture;
        private ToolTip toolTipInfo;
        private PictureBox ipAddressPictureBox;
        private PictureBox communPortPictureBox;
        private PictureBox servicePortPictureBox;
        private Panel panelInternetSessionInfo;
        private InternetSessionUrlTest internetSessionUrlTest;
        private Panel InternetSessionValidation;
        private TableLayoutPanel layoutSteps;
        private Label labelFixStepDescription1;
        private LinkLabel linkFixStep2Help;
        private Label labelFixStepNumber1;
        private Label labelFixStepNumber2;
        private Label labelFixStepDescription2;
        private LinkLabel linkFixStep1Help;
        private Label labelUrlCheckFailedDescription;
        private PictureBox InternetSessionPictureError;
        private Label labelUrlCheckFailed;
        private Label labelSaveDescription;
        private Panel TestPanel;
        private Panel TestSuccessPanel;
        private Label labelTestSuccess;
        private PictureBox TestBoxImg;
        private Panel TestFailedPanel;
        private Label labelTestFailed;
        private PictureBox ConnectionFailedPicture;
        private Button TestButton;
        private Panel panelButtons;
        private Button CancelBtn;
        private Button SaveBtn;
        private Panel InternetSessionWarning;
        private Label labelUrlCheckWarningDescription;
        private Label labelUrlCheckWarning;
        private Panel InternetSessionSuccess;
        private Label labelUrlCheckSuccessful;
        private PictureBox InternetSessionPictureSuccess;
        private PictureBox IntenetSessionPictureWarning;
        private Label label2;
        private Label label1;
        private Label label3;
        private Label label4;


    }
}
