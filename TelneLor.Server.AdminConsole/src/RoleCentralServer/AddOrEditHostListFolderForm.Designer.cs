namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    partial class AddOrEditHostListFolderForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddOrEditHostListFolderForm));
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            this.ultraLabelFolderName = new Infragistics.Win.Misc.UltraLabel();
            this.textEditorDestination = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabelDestination = new Infragistics.Win.Misc.UltraLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ultraPictureBoxHintIcon = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.labelHintNewFolder = new System.Windows.Forms.Label();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.buttonOk = new Infragistics.Win.Misc.UltraButton();
            this.textEditorFolderName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabelFolderNameHint = new Infragistics.Win.Misc.UltraLabel();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorDestination)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorFolderName)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraLabelFolderName
            // 
            resources.ApplyResources(this.ultraLabelFolderName, "ultraLabelFolderName");
            this.ultraLabelFolderName.Name = "ultraLabelFolderName";
            // 
            // textEditorDestination
            // 
            resources.ApplyResources(this.textEditorDestination, "textEditorDestination");
            this.textEditorDestination.MaxLength = 128;
            this.textEditorDestination.Name = "textEditorDestination";
            this.textEditorDestination.ReadOnly = true;
            this.textEditorDestination.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDI;
            // 
            // ultraLabelDestination
            // 
            resources.ApplyResources(this.ultraLabelDestination, "ultraLabelDestination");
            this.ultraLabelDestination.Name = "ultraLabelDestination";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.ultraPictureBoxHintIcon);
            this.panel1.Controls.Add(this.labelHintNewFolder);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // ultraPictureBoxHintIcon
            // 
            this.ultraPictureBoxHintIcon.BorderShadowColor = System.Drawing.Color.Empty;
            this.ultraPictureBoxHintIcon.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraPictureBoxHintIcon.Image = resources.GetObject("ultraPictureBoxHintIcon.Image");
            resources.ApplyResources(this.ultraPictureBoxHintIcon, "ultraPictureBoxHintIcon");
            this.ultraPictureBoxHintIcon.Name = "ultraPictureBoxHintIcon";
            this.ultraPictureBoxHintIcon.ScaleImage = Infragistics.Win.ScaleImage.Never;
            this.ultraPictureBoxHintIcon.UseAppStyling = false;
            this.ultraPictureBoxHintIcon.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ultraPictureBoxHintIcon.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // labelHintNewFolder
            // 
            resources.ApplyResources(this.labelHintNewFolder, "labelHintNewFolder");
            this.labelHintNewFolder.Name = "labelHintNewFolder";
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
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            // 
            // textEditorFolderName
            // 
            resources.ApplyResources(this.textEditorFolderName, "textEditorFolderName");
            this.textEditorFolderName.MaxLength = 128;
            this.textEditorFolderName.Name = "textEditorFolderName";
            this.textEditorFolderName.Nullable = false;
            this.textEditorFolderName.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDI;
            // 
            // ultraLabelFolderNameHint
            // 
            resources.ApplyResources(this.ultraLabelFolderNameHint, "ultraLabelFolderNameHint");
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            resources.ApplyResources(appearance4, "appearance4");
            appearance4.ForceApplyResources = "FontData|";
            this.ultraLabelFolderNameHint.Appearance = appearance4;
            this.ultraLabelFolderNameHint.Name = "ultraLabelFolderNameHint";
            // 
            // AddOrEditHostListFolderForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.ultraLabelFolderNameHint);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.textEditorDestination);
            this.Controls.Add(this.ultraLabelDestination);
            this.Controls.Add(this.textEditorFolderName);
            this.Controls.Add(this.ultraLabelFolderName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddOrEditHostListFolderForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.textEditorDestination)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textEditorFolderName)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Infragistics.Win.Misc.UltraLabel ultraLabelFolderName;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorDestination;
        private Infragistics.Win.Misc.UltraLabel ultraLabelDestination;
        private System.Windows.Forms.Panel panel1;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBoxHintIcon;
        private System.Windows.Forms.Label labelHintNewFolder;
        private System.Windows.Forms.Label labelSeparator;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private Infragistics.Win.Misc.UltraButton buttonOk;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorFolderName;
        private Infragistics.Win.Misc.UltraLabel ultraLabelFolderNameHint;
    }
}
