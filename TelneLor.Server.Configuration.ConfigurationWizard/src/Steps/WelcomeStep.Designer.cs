namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    partial class WelcomeStep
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WelcomeStep));
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panelAdvanced = new Infragistics.Win.Misc.UltraPanel();
            this.radioButtonAdvanced = new System.Windows.Forms.RadioButton();
            this.labelAdvanced = new Infragistics.Win.Misc.UltraLabel();
            this.panelExpress = new Infragistics.Win.Misc.UltraPanel();
            this.labelExpressText = new Infragistics.Win.Misc.UltraLabel();
            this.radioButtonExpress = new System.Windows.Forms.RadioButton();
            this.labelHorizontalLine = new Infragistics.Win.Misc.UltraLabel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.roundedInformationPanelWithExclamation2Rows1 = new TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls.RoundedInformationPanelWithExclamation2Rows();
            this.panelContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panelAdvanced.ClientArea.SuspendLayout();
            this.panelAdvanced.SuspendLayout();
            this.panelExpress.ClientArea.SuspendLayout();
            this.panelExpress.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.roundedInformationPanelWithExclamation2Rows1);
            this.panelContent.Controls.Add(this.pictureBox2);
            this.panelContent.Controls.Add(this.pictureBox1);
            this.panelContent.Controls.Add(this.panelAdvanced);
            this.panelContent.Controls.Add(this.panelExpress);
            resources.ApplyResources(this.panelContent, "panelContent");
            this.panelContent.Controls.SetChildIndex(this.panelExpress, 0);
            this.panelContent.Controls.SetChildIndex(this.panelAdvanced, 0);
            this.panelContent.Controls.SetChildIndex(this.pictureBox1, 0);
            this.panelContent.Controls.SetChildIndex(this.pictureBox2, 0);
            this.panelContent.Controls.SetChildIndex(this.roundedInformationPanelWithExclamation2Rows1, 0);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.advancedConf_New;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.expressConf_New;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // panelAdvanced.ClientArea
            // 
            this.panelAdvanced.ClientArea.Controls.Add(this.radioButtonAdvanced);
            this.panelAdvanced.ClientArea.Controls.Add(this.labelAdvanced);
            resources.ApplyResources(this.panelAdvanced, "panelAdvanced");
            this.panelAdvanced.Name = "panelAdvanced";
            // 
            // radioButtonAdvanced
            // 
            resources.ApplyResources(this.radioButtonAdvanced, "radioButtonAdvanced");
            this.radioButtonAdvanced.Name = "radioButtonAdvanced";
            this.radioButtonAdvanced.UseVisualStyleBackColor = true;
            this.radioButtonAdvanced.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChanged);
            // 
            // labelAdvanced
            // 
            resources.ApplyResources(this.labelAdvanced, "labelAdvanced");
            this.labelAdvanced.Name = "labelAdvanced";
            // 
            // panelExpress.ClientArea
            // 
            this.panelExpress.ClientArea.Controls.Add(this.labelExpressText);
            this.panelExpress.ClientArea.Controls.Add(this.radioButtonExpress);
            resources.ApplyResources(this.panelExpress, "panelExpress");
            this.panelExpress.Name = "panelExpress";
            // 
            // labelExpressText
            // 
            resources.ApplyResources(this.labelExpressText, "labelExpressText");
            this.labelExpressText.Name = "labelExpressText";
            // 
            // radioButtonExpress
            // 
            resources.ApplyResources(this.radioButtonExpress, "radioButtonExpress");
            this.radioButtonExpress.Checked = true;
            this.radioButtonExpress.Name = "radioButtonExpress";
            this.radioButtonExpress.TabStop = true;
            this.radioButtonExpress.UseVisualStyleBackColor = true;
            // 
            // labelHorizontalLine
            // 
            resources.ApplyResources(this.labelHorizontalLine, "labelHorizontalLine");
            this.labelHorizontalLine.Name = "labelHorizontalLine";
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.logo;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // roundedInformationPanelWithExclamation2Rows1
            // 
            resources.ApplyResources(this.roundedInformationPanelWithExclamation2Rows1, "roundedInformationPanelWithExclamation2Rows1");
            this.roundedInformationPanelWithExclamation2Rows1.Name = "roundedInformationPanelWithExclamation2Rows1";
            // 
            // WelcomeStep
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelHorizontalLine);
            this.Name = "WelcomeStep";
            this.Controls.SetChildIndex(this.labelHorizontalLine, 0);
            this.Controls.SetChildIndex(this.panelContent, 0);
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panelAdvanced.ClientArea.ResumeLayout(false);
            this.panelAdvanced.ClientArea.PerformLayout();
            this.panelAdvanced.ResumeLayout(false);
            this.panelExpress.ClientArea.ResumeLayout(false);
            this.panelExpress.ClientArea.PerformLayout();
            this.panelExpress.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton radioButtonAdvanced;
        private System.Windows.Forms.RadioButton radioButtonExpress;
        private Infragistics.Win.Misc.UltraLabel labelAdvanced;
        private Infragistics.Win.Misc.UltraLabel labelExpressText;
        private Infragistics.Win.Misc.UltraLabel labelHorizontalLine;
        private Infragistics.Win.Misc.UltraPanel panelAdvanced;
        private Infragistics.Win.Misc.UltraPanel panelExpress;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private Controls.RoundedInformationPanelWithExclamation2Rows roundedInformationPanelWithExclamation2Rows1;
    }
}
