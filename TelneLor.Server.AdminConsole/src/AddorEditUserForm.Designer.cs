namespace TelneLor.Server.AdminConsole
{
    partial class AddorEditUserForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddorEditUserForm));
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            this.ultraLabelLoginName = new Infragistics.Win.Misc.UltraLabel();
            this.textEditorFullName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.textEditorDescription = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.textEditorPassword = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            this.textEditorConfirmPassword = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelHintExistingUser = new System.Windows.Forms.Label();
            this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.labelHintNewUser = new System.Windows.Forms.Label();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.buttonOk = new Infragistics.Win.Misc.UltraButton();
            this.textEditorLoginName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel8 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraFormattedLinkLabel2 = new Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel();
            this.ultraLabelAdministratorHint = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelAdministrator = new Infragistics.Win.Misc.UltraLabel();
            this.checkEditorAdministrator = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorFullName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorDescription)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorConfirmPassword)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorLoginName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditorAdministrator)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraLabelLoginName
            // 
            resources.ApplyResources(this.ultraLabelLoginName, "ultraLabelLoginName");
            this.ultraLabelLoginName.Name = "ultraLabelLoginName";
            // 
            // textEditorFullName
            // 
            resources.ApplyResources(this.textEditorFullName, "textEditorFullName");
            this.textEditorFullName.MaxLength = 128;
            this.textEditorFullName.Name = "textEditorFullName";
            // 
            // ultraLabel1
            // 
            resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
            this.ultraLabel1.Name = "ultraLabel1";
            // 
            // textEditorDescription
            // 
            resources.ApplyResources(this.textEditorDescription, "textEditorDescription");
            this.textEditorDescription.MaxLength = 256;
            this.textEditorDescription.Name = "textEditorDescription";
            // 
            // ultraLabel2
            // 
            resources.ApplyResources(this.ultraLabel2, "ultraLabel2");
            this.ultraLabel2.Name = "ultraLabel2";
            // 
            // textEditorPassword
            // 
            appearance2.BackColorDisabled = System.Drawing.Color.LightGray;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this.textEditorPassword.Appearance = appearance2;
            resources.ApplyResources(this.textEditorPassword, "textEditorPassword");
            this.textEditorPassword.Name = "textEditorPassword";
            this.textEditorPassword.PasswordChar = '*';
            // 
            // ultraLabel3
            // 
            resources.ApplyResources(this.ultraLabel3, "ultraLabel3");
            this.ultraLabel3.Name = "ultraLabel3";
            // 
            // textEditorConfirmPassword
            // 
            appearance3.BackColorDisabled = System.Drawing.Color.LightGray;
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            resources.ApplyResources(appearance3, "appearance3");
            appearance3.ForceApplyResources = "FontData|";
            this.textEditorConfirmPassword.Appearance = appearance3;
            resources.ApplyResources(this.textEditorConfirmPassword, "textEditorConfirmPassword");
            this.textEditorConfirmPassword.Name = "textEditorConfirmPassword";
            this.textEditorConfirmPassword.PasswordChar = '*';
            // 
            // ultraLabel4
            // 
            resources.ApplyResources(this.ultraLabel4, "ultraLabel4");
            this.ultraLabel4.Name = "ultraLabel4";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.labelHintExistingUser);
            this.panel1.Controls.Add(this.ultraPictureBox1);
            this.panel1.Controls.Add(this.labelHintNewUser);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // labelHintExistingUser
            // 
            resources.ApplyResources(this.labelHintExistingUser, "labelHintExistingUser");
            this.labelHintExistingUser.Name = "labelHintExistingUser";
            // 
            // ultraPictureBox1
            // 
            this.ultraPictureBox1.BorderShadowColor = System.Drawing.Color.Empty;
            this.ultraPictureBox1.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraPictureBox1.Image = resources.GetObject("ultraPictureBox1.Image");
            resources.ApplyResources(this.ultraPictureBox1, "ultraPictureBox1");
            this.ultraPictureBox1.Name = "ultraPictureBox1";
            this.ultraPictureBox1.ScaleImage = Infragistics.Win.ScaleImage.Never;
            this.ultraPictureBox1.UseAppStyling = false;
            this.ultraPictureBox1.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ultraPictureBox1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // labelHintNewUser
            // 
            resources.ApplyResources(this.labelHintNewUser, "labelHintNewUser");
            this.labelHintNewUser.Name = "labelHintNewUser";
            // 
            // labelSeparator
            // 
            resources.ApplyResources(this.labelSeparator, "labelSeparator");
            this.labelSeparator.BackColor = System.Drawing.Color.Black;
            this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelSeparator.Name = "labelSeparator";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // textEditorLoginName
            // 
            resources.ApplyResources(this.textEditorLoginName, "textEditorLoginName");
            this.textEditorLoginName.MaxLength = 128;
            this.textEditorLoginName.Name = "textEditorLoginName";
            // 
            // ultraLabel5
            // 
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            resources.ApplyResources(appearance4, "appearance4");
            appearance4.ForceApplyResources = "FontData|";
            this.ultraLabel5.Appearance = appearance4;
            resources.ApplyResources(this.ultraLabel5, "ultraLabel5");
            this.ultraLabel5.Name = "ultraLabel5";
            // 
            // ultraLabel6
            // 
            appearance5.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
            resources.ApplyResources(appearance5, "appearance5");
            appearance5.ForceApplyResources = "FontData|";
            this.ultraLabel6.Appearance = appearance5;
            resources.ApplyResources(this.ultraLabel6, "ultraLabel6");
            this.ultraLabel6.Name = "ultraLabel6";
            // 
            // ultraLabel7
            // 
            appearance7.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance7.FontData, "appearance7.FontData");
            resources.ApplyResources(appearance7, "appearance7");
            appearance7.ForceApplyResources = "FontData|";
            this.ultraLabel7.Appearance = appearance7;
            resources.ApplyResources(this.ultraLabel7, "ultraLabel7");
            this.ultraLabel7.Name = "ultraLabel7";
            // 
            // ultraLabel8
            // 
            appearance1.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.ultraLabel8.Appearance = appearance1;
            resources.ApplyResources(this.ultraLabel8, "ultraLabel8");
            this.ultraLabel8.Name = "ultraLabel8";
            // 
            // ultraFormattedLinkLabel2
            // 
            appearance11.BorderColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance11.FontData, "appearance11.FontData");
            appearance11.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance11, "appearance11");
            appearance11.ForceApplyResources = "FontData|";
            this.ultraFormattedLinkLabel2.Appearance = appearance11;
            resources.ApplyResources(this.ultraFormattedLinkLabel2, "ultraFormattedLinkLabel2");
            resources.ApplyResources(appearance12.FontData, "appearance12.FontData");
            appearance12.ForeColor = System.Drawing.Color.RoyalBlue;
            resources.ApplyResources(appearance12, "appearance12");
            appearance12.ForceApplyResources = "FontData|";
            this.ultraFormattedLinkLabel2.LinkAppearance = appearance12;
            this.ultraFormattedLinkLabel2.Name = "ultraFormattedLinkLabel2";
            this.ultraFormattedLinkLabel2.TabStop = true;
            appearance13.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(appearance13.FontData, "appearance13.FontData");
            resources.ApplyResources(appearance13, "appearance13");
            appearance13.ForceApplyResources = "FontData|";
            this.ultraFormattedLinkLabel2.VisitedLinkAppearance = appearance13;
            // 
            // ultraLabelAdministratorHint
            // 
            appearance6.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
            resources.ApplyResources(appearance6, "appearance6");
            appearance6.ForceApplyResources = "FontData|";
            this.ultraLabelAdministratorHint.Appearance = appearance6;
            resources.ApplyResources(this.ultraLabelAdministratorHint, "ultraLabelAdministratorHint");
            this.ultraLabelAdministratorHint.Name = "ultraLabelAdministratorHint";
            // 
            // ultraLabelAdministrator
            // 
            resources.ApplyResources(this.ultraLabelAdministrator, "ultraLabelAdministrator");
            this.ultraLabelAdministrator.Name = "ultraLabelAdministrator";
            // 
            // checkEditorAdministrator
            // 
            resources.ApplyResources(this.checkEditorAdministrator, "checkEditorAdministrator");
            this.checkEditorAdministrator.Name = "checkEditorAdministrator";
            // 
            // AddorEditUserForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.checkEditorAdministrator);
            this.Controls.Add(this.ultraFormattedLinkLabel2);
            this.Controls.Add(this.ultraLabelAdministratorHint);
            this.Controls.Add(this.ultraLabelAdministrator);
            this.Controls.Add(this.ultraLabel8);
            this.Controls.Add(this.ultraLabel7);
            this.Controls.Add(this.ultraLabel6);
            this.Controls.Add(this.ultraLabel5);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.textEditorConfirmPassword);
            this.Controls.Add(this.ultraLabel4);
            this.Controls.Add(this.textEditorPassword);
            this.Controls.Add(this.ultraLabel3);
            this.Controls.Add(this.textEditorDescription);
            this.Controls.Add(this.ultraLabel2);
            this.Controls.Add(this.textEditorFullName);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.textEditorLoginName);
            this.Controls.Add(this.ultraLabelLoginName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddorEditUserForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AddorEditUserForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.textEditorFullName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorDescription)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorConfirmPassword)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textEditorLoginName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditorAdministrator)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Infragistics.Win.Misc.UltraLabel ultraLabelLoginName;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorFullName;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorDescription;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorPassword;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorConfirmPassword;
        private Infragistics.Win.Misc.UltraLabel ultraLabel4;
        private System.Windows.Forms.Panel panel1;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
        private System.Windows.Forms.Label labelHintNewUser;
        private System.Windows.Forms.Label labelSeparator;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private Infragistics.Win.Misc.UltraButton buttonOk;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorLoginName;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        private Infragistics.Win.Misc.UltraLabel ultraLabel6;
        private Infragistics.Win.Misc.UltraLabel ultraLabel7;
        private Infragistics.Win.Misc.UltraLabel ultraLabel8;
        private System.Windows.Forms.Label labelHintExistingUser;
        private Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel ultraFormattedLinkLabel2;
        private Infragistics.Win.Misc.UltraLabel ultraLabelAdministratorHint;
        private Infragistics.Win.Misc.UltraLabel ultraLabelAdministrator;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor checkEditorAdministrator;
    }
}
