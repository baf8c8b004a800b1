namespace TelneLor.Server.AdminConsole.NotificationBanners {
	partial class ExtendedAdSyncNoticeBar {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtendedAdSyncNoticeBar));
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.pictureBoxWarning = new System.Windows.Forms.PictureBox();
			this.btnDismiss = new Infragistics.Win.Misc.UltraButton();
			this.linkOpenAdSourceMgr = new System.Windows.Forms.LinkLabel();
			this.adFailInfoRichTextBox = new System.Windows.Forms.RichTextBox();
			this.tableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel.Controls.Add(this.pictureBoxWarning, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.btnDismiss, 4, 0);
			this.tableLayoutPanel.Controls.Add(this.linkOpenAdSourceMgr, 3, 0);
			this.tableLayoutPanel.Controls.Add(this.adFailInfoRichTextBox, 2, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// pictureBoxWarning
			// 
			resources.ApplyResources(this.pictureBoxWarning, "pictureBoxWarning");
			this.pictureBoxWarning.Name = "pictureBoxWarning";
			this.pictureBoxWarning.TabStop = false;
			// 
			// btnDismiss
			// 
			resources.ApplyResources(this.btnDismiss, "btnDismiss");
			this.btnDismiss.Name = "btnDismiss";
			this.btnDismiss.Click += new System.EventHandler(this.buttonDismiss_Click);
			// 
			// linkOpenAdSourceMgr
			// 
			this.linkOpenAdSourceMgr.ActiveLinkColor = System.Drawing.Color.White;
			resources.ApplyResources(this.linkOpenAdSourceMgr, "linkOpenAdSourceMgr");
			this.linkOpenAdSourceMgr.AutoEllipsis = true;
			this.linkOpenAdSourceMgr.BackColor = System.Drawing.Color.Transparent;
			this.linkOpenAdSourceMgr.DisabledLinkColor = System.Drawing.Color.White;
			this.linkOpenAdSourceMgr.LinkColor = System.Drawing.Color.White;
			this.linkOpenAdSourceMgr.Name = "linkOpenAdSourceMgr";
			this.linkOpenAdSourceMgr.TabStop = true;
			this.linkOpenAdSourceMgr.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkOpenAdSourceMgr_LinkClicked);
			// 
			// adFailInfoRichTextBox
			// 
			resources.ApplyResources(this.adFailInfoRichTextBox, "adFailInfoRichTextBox");
			this.adFailInfoRichTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(132)))), ((int)(((byte)(22)))));
			this.adFailInfoRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.adFailInfoRichTextBox.ForeColor = System.Drawing.Color.White;
			this.adFailInfoRichTextBox.Name = "adFailInfoRichTextBox";
			this.adFailInfoRichTextBox.ReadOnly = true;
			this.adFailInfoRichTextBox.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.richTextBox_ContentsResized);
			// 
			// ExtendedAdSyncNoticeBar
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(132)))), ((int)(((byte)(22)))));
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "ExtendedAdSyncNoticeBar";
			this.tableLayoutPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.RichTextBox adFailInfoRichTextBox;
		private System.Windows.Forms.PictureBox pictureBoxWarning;
		private Infragistics.Win.Misc.UltraButton btnDismiss;
		private System.Windows.Forms.LinkLabel linkOpenAdSourceMgr;
	}
}
