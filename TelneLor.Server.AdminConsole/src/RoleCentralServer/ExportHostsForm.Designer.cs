#pragma warning disable 1591

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    partial class ExportHostsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportHostsForm));
            this.ultraLabelDestination = new Infragistics.Win.Misc.UltraLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelUserHint = new System.Windows.Forms.Label();
            this.ultraPictureUserHintPicture = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.buttonOk = new Infragistics.Win.Misc.UltraButton();
            this.textEditorDestination = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraGroupBoxExportDestination = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraButtonBrowse = new Infragistics.Win.Misc.UltraButton();
            this.ultraGroupBoxExportSource = new Infragistics.Win.Misc.UltraGroupBox();
            this.ultraTextEditorContextFolder = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraCheckEditorFromFolder = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraCheckEditorAllHosts = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorDestination)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBoxExportDestination)).BeginInit();
            this.ultraGroupBoxExportDestination.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBoxExportSource)).BeginInit();
            this.ultraGroupBoxExportSource.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextEditorContextFolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCheckEditorFromFolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCheckEditorAllHosts)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this.ultraLabelDestination, "ultraLabelDestination");
            this.ultraLabelDestination.Name = "ultraLabelDestination";
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.labelUserHint);
            this.panel1.Controls.Add(this.ultraPictureUserHintPicture);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            resources.ApplyResources(this.labelUserHint, "labelUserHint");
            this.labelUserHint.Name = "labelUserHint";
            this.ultraPictureUserHintPicture.BorderShadowColor = System.Drawing.Color.Empty;
            this.ultraPictureUserHintPicture.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraPictureUserHintPicture.Image = ((object)(resources.GetObject("ultraPictureUserHintPicture.Image")));
            resources.ApplyResources(this.ultraPictureUserHintPicture, "ultraPictureUserHintPicture");
            this.ultraPictureUserHintPicture.Name = "ultraPictureUserHintPicture";
            this.ultraPictureUserHintPicture.ScaleImage = Infragistics.Win.ScaleImage.Never;
            this.ultraPictureUserHintPicture.UseAppStyling = false;
            this.ultraPictureUserHintPicture.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ultraPictureUserHintPicture.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            resources.ApplyResources(this.labelSeparator, "labelSeparator");
            this.labelSeparator.BackColor = System.Drawing.Color.Black;
            this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelSeparator.Name = "labelSeparator";
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            resources.ApplyResources(this.textEditorDestination, "textEditorDestination");
            this.textEditorDestination.MaxLength = 128;
            this.textEditorDestination.Name = "textEditorDestination";
            this.textEditorDestination.ReadOnly = true;
            this.textEditorDestination.TabStop = false;
            resources.ApplyResources(this.ultraGroupBoxExportDestination, "ultraGroupBoxExportDestination");
            this.ultraGroupBoxExportDestination.Controls.Add(this.ultraButtonBrowse);
            this.ultraGroupBoxExportDestination.Controls.Add(this.textEditorDestination);
            this.ultraGroupBoxExportDestination.Controls.Add(this.ultraLabelDestination);
            this.ultraGroupBoxExportDestination.Name = "ultraGroupBoxExportDestination";
            resources.ApplyResources(this.ultraButtonBrowse, "ultraButtonBrowse");
            this.ultraButtonBrowse.Name = "ultraButtonBrowse";
            resources.ApplyResources(this.ultraGroupBoxExportSource, "ultraGroupBoxExportSource");
            this.ultraGroupBoxExportSource.Controls.Add(this.ultraTextEditorContextFolder);
            this.ultraGroupBoxExportSource.Controls.Add(this.ultraCheckEditorFromFolder);
            this.ultraGroupBoxExportSource.Controls.Add(this.ultraCheckEditorAllHosts);
            this.ultraGroupBoxExportSource.Name = "ultraGroupBoxExportSource";
            resources.ApplyResources(this.ultraTextEditorContextFolder, "ultraTextEditorContextFolder");
            this.ultraTextEditorContextFolder.MaxLength = 128;
            this.ultraTextEditorContextFolder.Name = "ultraTextEditorContextFolder";
            this.ultraTextEditorContextFolder.ReadOnly = true;
            this.ultraTextEditorContextFolder.TabStop = false;
            resources.ApplyResources(this.ultraCheckEditorFromFolder, "ultraCheckEditorFromFolder");
            this.ultraCheckEditorFromFolder.Name = "ultraCheckEditorFromFolder";
            resources.ApplyResources(this.ultraCheckEditorAllHosts, "ultraCheckEditorAllHosts");
            this.ultraCheckEditorAllHosts.Name = "ultraCheckEditorAllHosts";
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.ultraGroupBoxExportSource);
            this.Controls.Add(this.ultraGroupBoxExportDestination);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportHostsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textEditorDestination)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBoxExportDestination)).EndInit();
            this.ultraGroupBoxExportDestination.ResumeLayout(false);
            this.ultraGroupBoxExportDestination.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBoxExportSource)).EndInit();
            this.ultraGroupBoxExportSource.ResumeLayout(false);
            this.ultraGroupBoxExportSource.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextEditorContextFolder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCheckEditorFromFolder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCheckEditorAllHosts)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Infragistics.Win.Misc.UltraLabel ultraLabelDestination;
        private System.Windows.Forms.Panel panel1;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureUserHintPicture;
        private System.Windows.Forms.Label labelSeparator;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private Infragistics.Win.Misc.UltraButton buttonOk;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorDestination;
        private System.Windows.Forms.Label labelUserHint;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBoxExportDestination;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBoxExportSource;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditorAllHosts;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTextEditorContextFolder;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditorFromFolder;
        private Infragistics.Win.Misc.UltraButton ultraButtonBrowse;
    }
}

#pragma warning restore 1591
