/*
 * Shows an orange evaluation-licence banner with the days left and the enabled-user count, plus a
 * buy button that opens a URL from resources. The constructor only builds the layout, so the owner
 * must call RefreshBanner to set visibility and fill the two count labels, and can call it again
 * when the licence changes. Both handlers log failures through one static logger and carry on
 * instead of throwing.
 */
using System.Windows.Forms;
using System.Globalization;
using System;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;
using Infragistics.Win;
using Infragistics.Win.Misc;

namespace TelneLor.Server.AdminConsole
{
	public class EvaluationNoticeBar : UserControl
	{
		private static readonly ISWLogger _log = new SWLogger();

		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel;
		private PictureBox pictureBox1;
		private Label labelDaysLeft;
		private Label label2;
		private Label labelUsersCount;
		private Label label4;
		private PictureBox pictureBox2;
		private UltraButton buttonBuyNow;

		public EvaluationNoticeBar()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A null licence hides the banner, so callers need not check for one first.
		/// </summary>
		public void RefreshBanner(LicenseInformation licenseInformation)
		{
			// The banner shows only for a non-null evaluation licence, and the labels are
			// refreshed only then.
			Visible = (licenseInformation != null && licenseInformation.IsEvaluation);

			if(Visible)
			{
				int daysLeft = licenseInformation.ExpirationDaysLeft;
				// An expired licence shows 0 rather than a negative count.
				if(daysLeft < 0) daysLeft = 0;
				labelDaysLeft.Text = daysLeft.ToString(CultureInfo.CurrentCulture);

				try
				{
					// Counting can throw; the catch keeps the days-left value shown and puts a
					// fixed resource text in place of the count.
					int count = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledUsers);
					labelUsersCount.Text = count.ToString(CultureInfo.CurrentCulture);
				}
				catch(Exception ex)
				{
					labelUsersCount.Text = Properties.Resources.DWGUICODE_OK0_25;
					_log.ErrorFormat("Error getting users count for evaluation notification banner. Exception: {0}", ex.Message);
				}
			}
		}

		private void buttonBuyNow_Click(object sender, EventArgs e)
		{
			string purchaseURL = Properties.Resources.DWGUICODE_AS0_24;
			// Failures to open the purchase link are logged and shown as a warning instead of
			// escaping the click handler.
			try
			{
				System.Diagnostics.Process.Start(purchaseURL);
			}
			catch(Exception ex)
			{
				_log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", purchaseURL, ex.Message);
				// The resource format receives a line break as {0} and the exception message as
				// {1}.
				string text = string.Format(Properties.Resources.DWGUICODE_OK0_26, Environment.NewLine, ex.Message);
				Utils.ShowAppWarningMessage(text);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Controls sit in row 0 at columns 1, 2, 3, 5, 6, 7 and 9; sizes and texts come from the
		/// resource file.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EvaluationNoticeBar));
			this.tableLayoutPanel = new TableLayoutPanel();
			this.pictureBox1 = new PictureBox();
			this.labelDaysLeft = new Label();
			this.label2 = new Label();
			this.labelUsersCount = new Label();
			this.label4 = new Label();
			this.pictureBox2 = new PictureBox();
			this.buttonBuyNow = new UltraButton();
			this.tableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Controls.Add(this.pictureBox1, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.labelDaysLeft, 2, 0);
			this.tableLayoutPanel.Controls.Add(this.label2, 3, 0);
			this.tableLayoutPanel.Controls.Add(this.labelUsersCount, 6, 0);
			this.tableLayoutPanel.Controls.Add(this.label4, 7, 0);
			this.tableLayoutPanel.Controls.Add(this.pictureBox2, 5, 0);
			this.tableLayoutPanel.Controls.Add(this.buttonBuyNow, 9, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// labelDaysLeft
			// 
			resources.ApplyResources(this.labelDaysLeft, "labelDaysLeft");
			this.labelDaysLeft.ForeColor = System.Drawing.Color.White;
			this.labelDaysLeft.Name = "labelDaysLeft";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.ForeColor = System.Drawing.Color.White;
			this.label2.Name = "label2";
			// 
			// labelUsersCount
			// 
			resources.ApplyResources(this.labelUsersCount, "labelUsersCount");
			this.labelUsersCount.ForeColor = System.Drawing.Color.White;
			this.labelUsersCount.Name = "labelUsersCount";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.ForeColor = System.Drawing.Color.White;
			this.label4.Name = "label4";
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// buttonBuyNow
			// 
			resources.ApplyResources(this.buttonBuyNow, "buttonBuyNow");
			this.buttonBuyNow.Name = "buttonBuyNow";
			this.buttonBuyNow.Click += new EventHandler(this.buttonBuyNow_Click);
			// 
			// EvaluationNoticeBar
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(247, 132, 22);
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "EvaluationNoticeBar";
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
