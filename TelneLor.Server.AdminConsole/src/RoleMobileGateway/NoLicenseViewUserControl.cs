/*
 * Shows a "no license" panel: rich text loaded from a resource, a "Learn more" link and a buy
 * button, each opening a target read from resources or from the clicked link. The constructor must
 * call InitializeComponent before filling the text box and targets, then wire the button click;
 * the designer wires the other handlers. Errors from starting the buy target or an RTF link are
 * logged and shown as a warning.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.AdminConsole.RoleMobileGateway
{
	public class NoLicenseViewUserControl : UserControl
	{
		private static readonly ISWLogger _log = new SWLogger();
		/// <summary>
		/// Both targets are replaced in the constructor; the empty initial value only remains if
		/// the resource returns empty.
		/// </summary>
		private readonly string learnMoreLinkTarget = string.Empty;
		private readonly string buyLicenseButtonTarget = string.Empty;

		public NoLicenseViewUserControl()
		{
			InitializeComponent();
			noLicenseViewRichTextBox.Rtf = Resources.DWGUICODE_OK0_114;
			learnMoreLinkTarget = Resources.DWGUICODE_AS0_45;
			buyLicenseButtonTarget = Resources.DWGUICODE_AS0_50;
			// The button's Click is wired only here, not in InitializeComponent, so adding it in
			// the designer too would fire it twice.
			this.buyLicenseUltraButton.Click += new System.EventHandler(this.buttonBuyNewLicenseNow_Click);
		}

		private void NoLicenseViewUserControl_Load(object sender, EventArgs e)
		{
			Dock = DockStyle.Fill;
		}

		private void buttonBuyNewLicenseNow_Click(object sender, EventArgs e)
		{
			try
			{
				Process.Start(buyLicenseButtonTarget);
			}
			catch (Exception ex)
			{
				_log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", buyLicenseButtonTarget, ex.Message);
				// The warning text gets the target, a newline and the exception message as format
				// arguments 0, 1 and 2.
				string message = String.Format(Resources.DWGUICODE_OK0_29, buyLicenseButtonTarget, Environment.NewLine, ex.Message);
				Utils.ShowAppWarningMessage(message);
			}
		}

		/// <summary>
		/// With scroll bars off, the box grows to fit its content, e.g. content 97 pixels high
		/// gives a height of 102.
		/// </summary>
		private void noLicenseViewRichTextBox_ContentsResized(object sender, ContentsResizedEventArgs e)
		{
			((RichTextBox)sender).Height = e.NewRectangle.Height + 5;
		}

		private void noLicenseViewRichTextBox_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			try
			{
				Process.Start(e.LinkText);
			}
			catch (Exception ex)
			{
				_log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", e.LinkText, ex.Message);
				string message = String.Format(Resources.DWGUICODE_OK0_29, e.LinkText, Environment.NewLine, ex.Message);
				Utils.ShowAppWarningMessage(message);
			}
		}

		private void learnMoreUltraFormattedLinkLabel_LinkClicked(object sender, Infragistics.Win.FormattedLinkLabel.LinkClickedEventArgs e)
		{
			// The label's markup has an empty href, so the target comes from this field, and an
			// empty target makes the click do nothing.
			if (!string.IsNullOrEmpty(learnMoreLinkTarget))
			{
				Utils.OpenUrlInBrowser(learnMoreLinkTarget);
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance374 = new Infragistics.Win.Appearance();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.learnMoreUltraFormattedLinkLabel = new Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel();
            this.noLicenseViewRichTextBox = new System.Windows.Forms.RichTextBox();
            this.buyLicenseUltraButton = new Infragistics.Win.Misc.UltraButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.learnMoreUltraFormattedLinkLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.noLicenseViewRichTextBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buyLicenseUltraButton, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(50, 0, 0, 0);
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(733, 242);
            this.tableLayoutPanel1.TabIndex = 21;
            // 
            // learnMoreUltraFormattedLinkLabel
            // 
            appearance21.BorderColor = System.Drawing.Color.Transparent;
            appearance21.FontData.Name = "Microsoft Sans Serif";
            appearance21.FontData.SizeInPoints = 7F;
            appearance21.ForeColor = System.Drawing.SystemColors.GrayText;
            this.learnMoreUltraFormattedLinkLabel.Appearance = appearance21;
            this.learnMoreUltraFormattedLinkLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            appearance22.FontData.BoldAsString = "False";
            appearance22.FontData.Name = "Microsoft Sans Serif";
            appearance22.FontData.SizeInPoints = 12F;
            appearance22.ForeColor = System.Drawing.Color.RoyalBlue;
            this.learnMoreUltraFormattedLinkLabel.LinkAppearance = appearance22;
            this.learnMoreUltraFormattedLinkLabel.Location = new System.Drawing.Point(53, 111);
            this.learnMoreUltraFormattedLinkLabel.Name = "learnMoreUltraFormattedLinkLabel";
            this.learnMoreUltraFormattedLinkLabel.Size = new System.Drawing.Size(125, 26);
            this.learnMoreUltraFormattedLinkLabel.TabIndex = 10;
            this.learnMoreUltraFormattedLinkLabel.TabStop = true;
            this.learnMoreUltraFormattedLinkLabel.Value = "<a href=\"\">Learn more >></a>";
            appearance374.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.learnMoreUltraFormattedLinkLabel.VisitedLinkAppearance = appearance374;
            this.learnMoreUltraFormattedLinkLabel.LinkClicked += new Infragistics.Win.FormattedLinkLabel.LinkClickedEventHandler(this.learnMoreUltraFormattedLinkLabel_LinkClicked);
            // 
            // noLicenseViewRichTextBox
            // 
            this.noLicenseViewRichTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(228)))), ((int)(((byte)(242)))));
            this.noLicenseViewRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.noLicenseViewRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.noLicenseViewRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.noLicenseViewRichTextBox.Location = new System.Drawing.Point(53, 3);
            this.noLicenseViewRichTextBox.Name = "noLicenseViewRichTextBox";
            this.noLicenseViewRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.noLicenseViewRichTextBox.Size = new System.Drawing.Size(677, 102);
            this.noLicenseViewRichTextBox.TabIndex = 0;
            this.noLicenseViewRichTextBox.TabStop = false;
            this.noLicenseViewRichTextBox.Text = "";
            this.noLicenseViewRichTextBox.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.noLicenseViewRichTextBox_ContentsResized);
            this.noLicenseViewRichTextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.noLicenseViewRichTextBox_LinkClicked);
            // 
            // buyLicenseUltraButton
            // 
            this.buyLicenseUltraButton.Location = new System.Drawing.Point(53, 143);
            this.buyLicenseUltraButton.Name = "buyLicenseUltraButton";
            this.buyLicenseUltraButton.Size = new System.Drawing.Size(143, 23);
            this.buyLicenseUltraButton.TabIndex = 20;
            this.buyLicenseUltraButton.Text = "Buy New License Now";
            // 
            // NoLicenseViewUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "NoLicenseViewUserControl";
            this.Size = new System.Drawing.Size(733, 242);
            this.Load += new System.EventHandler(this.NoLicenseViewUserControl_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.RichTextBox noLicenseViewRichTextBox;
        private Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel learnMoreUltraFormattedLinkLabel;
        private Infragistics.Win.Misc.UltraButton buyLicenseUltraButton;
	}
}
