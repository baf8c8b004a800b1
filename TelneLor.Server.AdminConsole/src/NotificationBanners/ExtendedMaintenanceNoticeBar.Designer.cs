namespace TelneLor.Server.AdminConsole.NotificationBanners
{
    partial class ExtendedMaintenanceNoticeBar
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtendedMaintenanceNoticeBar));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.closeUltraButton = new Infragistics.Win.Misc.UltraButton();
            this.pictureBoxError = new System.Windows.Forms.PictureBox();
            this.labelDaysLeft = new System.Windows.Forms.Label();
            this.pictureBoxWarning = new System.Windows.Forms.PictureBox();
            this.buttonAlreadyPaid = new Infragistics.Win.Misc.UltraButton();
            this.buttonRemindMeLater = new Infragistics.Win.Misc.UltraButton();
            this.buttonRenewNow = new Infragistics.Win.Misc.UltraButton();
            this.linkMoreDetails = new System.Windows.Forms.LinkLabel();
            this.licenseInfoRichTextBox = new System.Windows.Forms.RichTextBox();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.Controls.Add(this.closeUltraButton, 10, 0);
            this.tableLayoutPanel.Controls.Add(this.pictureBoxError, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.labelDaysLeft, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.pictureBoxWarning, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.buttonAlreadyPaid, 9, 0);
            this.tableLayoutPanel.Controls.Add(this.buttonRemindMeLater, 8, 0);
            this.tableLayoutPanel.Controls.Add(this.buttonRenewNow, 7, 0);
            this.tableLayoutPanel.Controls.Add(this.linkMoreDetails, 5, 0);
            this.tableLayoutPanel.Controls.Add(this.licenseInfoRichTextBox, 4, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // closeUltraButton
            // 
            resources.ApplyResources(this.closeUltraButton, "closeUltraButton");
            this.closeUltraButton.Name = "closeUltraButton";
            this.closeUltraButton.Click += new System.EventHandler(this.closeUltraButton_Click);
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
            // pictureBoxWarning
            // 
            resources.ApplyResources(this.pictureBoxWarning, "pictureBoxWarning");
            this.pictureBoxWarning.Name = "pictureBoxWarning";
            this.pictureBoxWarning.TabStop = false;
            // 
            // buttonAlreadyPaid
            // 
            resources.ApplyResources(this.buttonAlreadyPaid, "buttonAlreadyPaid");
            this.buttonAlreadyPaid.Name = "buttonAlreadyPaid";
            this.buttonAlreadyPaid.Click += new System.EventHandler(this.buttonAlreadyPaid_Click);
            // 
            // buttonRemindMeLater
            // 
            resources.ApplyResources(this.buttonRemindMeLater, "buttonRemindMeLater");
            this.buttonRemindMeLater.Name = "buttonRemindMeLater";
            this.buttonRemindMeLater.Click += new System.EventHandler(this.buttonRemindMeLater_Click);
            // 
            // buttonRenewNow
            // 
            resources.ApplyResources(this.buttonRenewNow, "buttonRenewNow");
            this.buttonRenewNow.Name = "buttonRenewNow";
            this.buttonRenewNow.Click += new System.EventHandler(this.buttonRenewNow_Click);
            // 
            // linkMoreDetails
            // 
            this.linkMoreDetails.ActiveLinkColor = System.Drawing.Color.White;
            this.linkMoreDetails.DisabledLinkColor = System.Drawing.Color.White;
            resources.ApplyResources(this.linkMoreDetails, "linkMoreDetails");
            this.linkMoreDetails.LinkColor = System.Drawing.Color.White;
            this.linkMoreDetails.Name = "linkMoreDetails";
            this.linkMoreDetails.TabStop = true;
            this.linkMoreDetails.VisitedLinkColor = System.Drawing.Color.White;
            this.linkMoreDetails.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMoreDetails_LinkClicked);
            // 
            // licenseInfoRichTextBox
            // 
            resources.ApplyResources(this.licenseInfoRichTextBox, "licenseInfoRichTextBox");
            this.licenseInfoRichTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(132)))), ((int)(((byte)(22)))));
            this.licenseInfoRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.licenseInfoRichTextBox.ForeColor = System.Drawing.Color.White;
            this.licenseInfoRichTextBox.Name = "licenseInfoRichTextBox";
            this.licenseInfoRichTextBox.ReadOnly = true;
            this.licenseInfoRichTextBox.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.richTextBox_ContentsResized);
            // 
            // ExtendedMaintenanceNoticeBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(132)))), ((int)(((byte)(22)))));
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "ExtendedMaintenanceNoticeBar";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.PictureBox pictureBoxError;
        private System.Windows.Forms.PictureBox pictureBoxWarning;
        private System.Windows.Forms.LinkLabel linkMoreDetails;
        private Infragistics.Win.Misc.UltraButton buttonRenewNow;
        private Infragistics.Win.Misc.UltraButton buttonRemindMeLater;
        private System.Windows.Forms.Label labelDaysLeft;
        private System.Windows.Forms.RichTextBox licenseInfoRichTextBox;
        private Infragistics.Win.Misc.UltraButton closeUltraButton;
        private Infragistics.Win.Misc.UltraButton buttonAlreadyPaid;
    }
}
