namespace TelneLor.Server.AdminConsole
{
    partial class LoginForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {            
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            this.buttonConnect = new Infragistics.Win.Misc.UltraButton();
            this.buttonClose = new Infragistics.Win.Misc.UltraButton();
            this.linkLabelHowToConnect = new System.Windows.Forms.LinkLabel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ultraGroupConnectionSettings = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraLabelServer = new Infragistics.Win.Misc.UltraLabel();
            this.defailtAccountInfoPictureBox = new System.Windows.Forms.PictureBox();
            this.linkLabelConnectionDetails = new System.Windows.Forms.LinkLabel();
            this.ultraLabelPassword = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelPort = new Infragistics.Win.Misc.UltraLabel();
            this.ultraTextPassword = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabelConnectionDetails = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelUserName = new Infragistics.Win.Misc.UltraLabel();
            this.ultraTextPort = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraTextUserName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraTextServer = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraOptionUserAuthenticationTypeSet = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.ultraGroupRememberedConnections = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraComboPreset = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ultraButtonSave = new Infragistics.Win.Misc.UltraButton();
            this.ultraLabelServerConnectionPreset = new Infragistics.Win.Misc.UltraLabel();
            this.ultraButtonDelete = new Infragistics.Win.Misc.UltraButton();
            this.checkEditorRemember = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipConnectionDetails = new System.Windows.Forms.ToolTip(this.components);
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupConnectionSettings)).BeginInit();
            this.ultraGroupConnectionSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.defailtAccountInfoPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextUserName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionUserAuthenticationTypeSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupRememberedConnections)).BeginInit();
            this.ultraGroupRememberedConnections.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraComboPreset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditorRemember)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonConnect
            // 
            resources.ApplyResources(this.buttonConnect, "buttonConnect");
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Name = "buttonClose";
            // 
            // linkLabelHowToConnect
            // 
            resources.ApplyResources(this.linkLabelHowToConnect, "linkLabelHowToConnect");
            this.linkLabelHowToConnect.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkLabelHowToConnect.Name = "linkLabelHowToConnect";
            this.linkLabelHowToConnect.TabStop = true;
            this.linkLabelHowToConnect.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelHowToConnect_LinkClicked);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.ultraGroupConnectionSettings);
            this.panel2.Controls.Add(this.ultraGroupRememberedConnections);
            this.panel2.Controls.Add(this.checkEditorRemember);            
            this.panel2.Name = "panel2";
            // 
            // ultraGroupConnectionSettings
            // 
            this.ultraGroupConnectionSettings.Controls.Add(this.ultraLabelServer);
            this.ultraGroupConnectionSettings.Controls.Add(this.defailtAccountInfoPictureBox);
            this.ultraGroupConnectionSettings.Controls.Add(this.linkLabelConnectionDetails);
            this.ultraGroupConnectionSettings.Controls.Add(this.ultraLabelPassword);
            this.ultraGroupConnectionSettings.Controls.Add(this.ultraLabelPort);
            this.ultraGroupConnectionSettings.Controls.Add(this.ultraTextPassword);
            this.ultraGroupConnectionSettings.Controls.Add(this.ultraLabelConnectionDetails);
            this.ultraGroupConnectionSettings.Controls.Add(this.ultraLabelUserName);
            this.ultraGroupConnectionSettings.Controls.Add(this.ultraTextPort);
            this.ultraGroupConnectionSettings.Controls.Add(this.ultraTextUserName);
            this.ultraGroupConnectionSettings.Controls.Add(this.ultraTextServer);
            this.ultraGroupConnectionSettings.Controls.Add(this.ultraOptionUserAuthenticationTypeSet);
            resources.ApplyResources(this.ultraGroupConnectionSettings, "ultraGroupConnectionSettings");
            this.ultraGroupConnectionSettings.Name = "ultraGroupConnectionSettings";
            // 
            // ultraLabelServer
            // 
            resources.ApplyResources(this.ultraLabelServer, "ultraLabelServer");
            this.ultraLabelServer.Name = "ultraLabelServer";
            // 
            // defailtAccountInfoPictureBox
            // 
            resources.ApplyResources(this.defailtAccountInfoPictureBox, "defailtAccountInfoPictureBox");
            this.defailtAccountInfoPictureBox.Name = "defailtAccountInfoPictureBox";
            this.defailtAccountInfoPictureBox.TabStop = false;
            this.formToolTip.SetToolTip(this.defailtAccountInfoPictureBox, resources.GetString("defailtAccountInfoPictureBox.ToolTip"));
            // 
            // linkLabelConnectionDetails
            // 
            resources.ApplyResources(this.linkLabelConnectionDetails, "linkLabelConnectionDetails");
            this.linkLabelConnectionDetails.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkLabelConnectionDetails.Name = "linkLabelConnectionDetails";
            this.linkLabelConnectionDetails.TabStop = true;
            this.linkLabelConnectionDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelConnectionDetails_LinkClicked);
            // 
            // ultraLabelPassword
            // 
            resources.ApplyResources(this.ultraLabelPassword, "ultraLabelPassword");
            this.ultraLabelPassword.Name = "ultraLabelPassword";
            // 
            // ultraLabelPort
            // 
            resources.ApplyResources(this.ultraLabelPort, "ultraLabelPort");
            this.ultraLabelPort.Name = "ultraLabelPort";
            // 
            // ultraTextPassword
            // 
            resources.ApplyResources(this.ultraTextPassword, "ultraTextPassword");
            this.ultraTextPassword.Name = "ultraTextPassword";
            this.ultraTextPassword.PasswordChar = '*';
            this.ultraTextPassword.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ultraTextPassword_KeyUp);
            // 
            // ultraLabelConnectionDetails
            // 
            resources.ApplyResources(this.ultraLabelConnectionDetails, "ultraLabelConnectionDetails");
            this.ultraLabelConnectionDetails.Name = "ultraLabelConnectionDetails";
            // 
            // ultraLabelUserName
            // 
            resources.ApplyResources(this.ultraLabelUserName, "ultraLabelUserName");
            this.ultraLabelUserName.Name = "ultraLabelUserName";
            // 
            // ultraTextPort
            // 
            resources.ApplyResources(this.ultraTextPort, "ultraTextPort");
            this.ultraTextPort.MaxLength = 5;
            this.ultraTextPort.Name = "ultraTextPort";
            this.ultraTextPort.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ultraTextPort_KeyUp);
            // 
            // ultraTextUserName
            // 
            resources.ApplyResources(this.ultraTextUserName, "ultraTextUserName");
            this.ultraTextUserName.Name = "ultraTextUserName";
            this.ultraTextUserName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ultraTextUserName_KeyUp);
            // 
            // ultraTextServer
            // 
            resources.ApplyResources(this.ultraTextServer, "ultraTextServer");
            this.ultraTextServer.Name = "ultraTextServer";
            this.ultraTextServer.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ultraTextServer_KeyUp);
            // 
            // ultraOptionUserAuthenticationTypeSet
            // 
            this.ultraOptionUserAuthenticationTypeSet.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem1.CheckState = System.Windows.Forms.CheckState.Checked;
            valueListItem1.DataValue = "listItemWindowsAuthType";
            resources.ApplyResources(valueListItem1, "valueListItem1");
            valueListItem1.ForceApplyResources = "";
            valueListItem2.DataValue = "listItemTelneLorAuthType";
            resources.ApplyResources(valueListItem2, "valueListItem2");
            valueListItem2.ForceApplyResources = "";
            this.ultraOptionUserAuthenticationTypeSet.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem1,
            valueListItem2});
            this.ultraOptionUserAuthenticationTypeSet.ItemSpacingVertical = 12;
            resources.ApplyResources(this.ultraOptionUserAuthenticationTypeSet, "ultraOptionUserAuthenticationTypeSet");
            this.ultraOptionUserAuthenticationTypeSet.Name = "ultraOptionUserAuthenticationTypeSet";            
            // 
            // ultraGroupRememberedConnections
            // 
            this.ultraGroupRememberedConnections.Controls.Add(this.ultraComboPreset);
            this.ultraGroupRememberedConnections.Controls.Add(this.ultraButtonSave);
            this.ultraGroupRememberedConnections.Controls.Add(this.ultraLabelServerConnectionPreset);
            this.ultraGroupRememberedConnections.Controls.Add(this.ultraButtonDelete);
            resources.ApplyResources(this.ultraGroupRememberedConnections, "ultraGroupRememberedConnections");
            this.ultraGroupRememberedConnections.Name = "ultraGroupRememberedConnections";
            // 
            // ultraComboPreset
            // 
            resources.ApplyResources(this.ultraComboPreset, "ultraComboPreset");
            this.ultraComboPreset.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
            this.ultraComboPreset.Name = "ultraComboPreset";
            this.ultraComboPreset.ValueChanged += new System.EventHandler(this.ultraComboPreset_ValueChanged);
            // 
            // ultraButtonSave
            // 
            resources.ApplyResources(this.ultraButtonSave, "ultraButtonSave");
            this.ultraButtonSave.Name = "ultraButtonSave";
            this.ultraButtonSave.Click += new System.EventHandler(this.ultraButtonSave_Click);
            // 
            // ultraLabelServerConnectionPreset
            // 
            resources.ApplyResources(this.ultraLabelServerConnectionPreset, "ultraLabelServerConnectionPreset");
            this.ultraLabelServerConnectionPreset.Name = "ultraLabelServerConnectionPreset";
            // 
            // ultraButtonDelete
            // 
            resources.ApplyResources(this.ultraButtonDelete, "ultraButtonDelete");
            this.ultraButtonDelete.Name = "ultraButtonDelete";
            this.ultraButtonDelete.Click += new System.EventHandler(this.ultraButtonDelete_Click);
            // 
            // checkEditorRemember
            // 
            resources.ApplyResources(this.checkEditorRemember, "checkEditorRemember");
            this.checkEditorRemember.Checked = true;
            this.checkEditorRemember.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkEditorRemember.Name = "checkEditorRemember";
            // 
            // ultraPictureBox1
            // 
            this.ultraPictureBox1.BorderShadowColor = System.Drawing.Color.Empty;
            this.ultraPictureBox1.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraPictureBox1.Image = ((object)(resources.GetObject("ultraPictureBox1.Image")));
            resources.ApplyResources(this.ultraPictureBox1, "ultraPictureBox1");
            this.ultraPictureBox1.Name = "ultraPictureBox1";
            this.ultraPictureBox1.ScaleImage = Infragistics.Win.ScaleImage.Never;
            this.ultraPictureBox1.UseAppStyling = false;
            this.ultraPictureBox1.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ultraPictureBox1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // formToolTip
            // 
            this.formToolTip.AutoPopDelay = 30000;
            this.formToolTip.InitialDelay = 500;
            this.formToolTip.IsBalloon = true;
            this.formToolTip.ReshowDelay = 100;
            this.formToolTip.ShowAlways = true;
            this.formToolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.formToolTip.ToolTipTitle = "Default Account Created";
            // 
            // toolTipConnectionDetails
            // 
            this.toolTipConnectionDetails.AutoPopDelay = 30000;
            this.toolTipConnectionDetails.InitialDelay = 500;
            this.toolTipConnectionDetails.IsBalloon = true;
            this.toolTipConnectionDetails.ReshowDelay = 100;
            this.toolTipConnectionDetails.ShowAlways = true;
            this.toolTipConnectionDetails.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTipConnectionDetails.ToolTipTitle = "What server I can connect to?";
            // 
            // LoginForm
            // 
            this.AcceptButton = this.buttonConnect;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ControlBox = false;
            this.Controls.Add(this.ultraPictureBox1);            
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.linkLabelHowToConnect);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonConnect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LoginForm";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.LoginForm_Load);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupConnectionSettings)).EndInit();
            this.ultraGroupConnectionSettings.ResumeLayout(false);
            this.ultraGroupConnectionSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.defailtAccountInfoPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextUserName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionUserAuthenticationTypeSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupRememberedConnections)).EndInit();
            this.ultraGroupRememberedConnections.ResumeLayout(false);
            this.ultraGroupRememberedConnections.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraComboPreset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditorRemember)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
