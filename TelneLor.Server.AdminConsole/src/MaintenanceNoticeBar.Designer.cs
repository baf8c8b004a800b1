namespace TelneLor.Server.AdminConsole
{
    partial class MaintenanceNoticeBar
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaintenanceNoticeBar));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBoxError = new System.Windows.Forms.PictureBox();
            this.labelDaysLeft = new System.Windows.Forms.Label();
            this.labelMessageDaysLeft = new System.Windows.Forms.Label();
            this.pictureBoxWarning = new System.Windows.Forms.PictureBox();
            this.linkMoreDetails = new System.Windows.Forms.LinkLabel();
            this.labelMessageExpired = new System.Windows.Forms.Label();
            this.pictureBoxClose = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.buttonRenewNow = new Infragistics.Win.Misc.UltraButton();
            this.buttonAlreadyPaid = new Infragistics.Win.Misc.UltraButton();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.Controls.Add(this.pictureBoxError, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.labelDaysLeft, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.labelMessageDaysLeft, 4, 0);
            this.tableLayoutPanel.Controls.Add(this.pictureBoxWarning, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.linkMoreDetails, 6, 0);
            this.tableLayoutPanel.Controls.Add(this.labelMessageExpired, 5, 0);
            this.tableLayoutPanel.Controls.Add(this.pictureBoxClose, 10, 0);
            this.tableLayoutPanel.Controls.Add(this.buttonRenewNow, 8, 0);
            this.tableLayoutPanel.Controls.Add(this.buttonAlreadyPaid, 9, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // pictureBoxError
            // 
            resources.ApplyResources(this.pictureBoxError, "pictureBoxError");
            this.pictureBoxError.Name = "pictureBoxError";
            this.pictureBoxError.TabStop = false;
            // 
            // labelDaysLeft
            // 
            resources.ApplyResources(this.labelDaysLeft, "labelDaysLeft");
            this.labelDaysLeft.ForeColor = System.Drawing.Color.White;
            this.labelDaysLeft.Name = "labelDaysLeft";
            // 
            // labelMessageDaysLeft
            // 
            resources.ApplyResources(this.labelMessageDaysLeft, "labelMessageDaysLeft");
            this.labelMessageDaysLeft.ForeColor = System.Drawing.Color.White;
            this.labelMessageDaysLeft.Name = "labelMessageDaysLeft";
            // 
            // pictureBoxWarning
            // 
            resources.ApplyResources(this.pictureBoxWarning, "pictureBoxWarning");
            this.pictureBoxWarning.Name = "pictureBoxWarning";
            this.pictureBoxWarning.TabStop = false;
            // 
            // linkMoreDetails
            // 
            this.linkMoreDetails.ActiveLinkColor = System.Drawing.Color.White;
            resources.ApplyResources(this.linkMoreDetails, "linkMoreDetails");
            this.linkMoreDetails.DisabledLinkColor = System.Drawing.Color.White;
            this.linkMoreDetails.LinkColor = System.Drawing.Color.White;
            this.linkMoreDetails.Name = "linkMoreDetails";
            this.linkMoreDetails.TabStop = true;
            this.linkMoreDetails.VisitedLinkColor = System.Drawing.Color.White;
            this.linkMoreDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMoreDetails_LinkClicked);
            // 
            // labelMessageExpired
            // 
            resources.ApplyResources(this.labelMessageExpired, "labelMessageExpired");
            this.labelMessageExpired.ForeColor = System.Drawing.Color.White;
            this.labelMessageExpired.Name = "labelMessageExpired";
            // 
            // pictureBoxClose
            // 
            resources.ApplyResources(this.pictureBoxClose, "pictureBoxClose");
            appearance1.BorderColor = System.Drawing.Color.White;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.pictureBoxClose.Appearance = appearance1;
            this.pictureBoxClose.BorderShadowColor = System.Drawing.Color.Empty;
            this.pictureBoxClose.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.pictureBoxClose.Image = resources.GetObject("pictureBoxClose.Image");
            this.pictureBoxClose.Name = "pictureBoxClose";
            this.pictureBoxClose.ScaleImage = Infragistics.Win.ScaleImage.Never;
            this.pictureBoxClose.UseAppStyling = false;
            this.pictureBoxClose.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.pictureBoxClose.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.pictureBoxClose.Click += new System.EventHandler(this.pictureBoxClose_Click);
            // 
            // buttonRenewNow
            // 
            resources.ApplyResources(this.buttonRenewNow, "buttonRenewNow");
            this.buttonRenewNow.Name = "buttonRenewNow";
            this.buttonRenewNow.Click += new System.EventHandler(this.buttonRenewNow_Click);
            // 
            // buttonAlreadyPaid
            // 
            resources.ApplyResources(this.buttonAlreadyPaid, "buttonAlreadyPaid");
            this.buttonAlreadyPaid.Name = "buttonAlreadyPaid";
            this.buttonAlreadyPaid.Click += new System.EventHandler(this.buttonAlreadyPaid_Click);
            // 
            // MaintenanceNoticeBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(247, 132, 22);
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "MaintenanceNoticeBar";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.PictureBox pictureBoxError;
        private System.Windows.Forms.Label labelDaysLeft;
        private System.Windows.Forms.Label labelMessageDaysLeft;
        private System.Windows.Forms.PictureBox pictureBoxWarning;
        private System.Windows.Forms.LinkLabel linkMoreDetails;
        private System.Windows.Forms.Label labelMessageExpired;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox pictureBoxClose;
        private Infragistics.Win.Misc.UltraButton buttonRenewNow;
        private Infragistics.Win.Misc.UltraButton buttonAlreadyPaid;
    }
}
