namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    partial class NoLicenseViewUserControl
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
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.orRichTextBox = new System.Windows.Forms.RichTextBox();
            this.additionalInfoRichTextBox = new System.Windows.Forms.RichTextBox();
            this.buyMrcLicenseUltraButton = new Infragistics.Win.Misc.UltraButton();
            this.buyDrsLicenseUltraButton = new Infragistics.Win.Misc.UltraButton();
            this.noLicenseMainInfoRichTextBox = new System.Windows.Forms.RichTextBox();
            this.learnMoreUltraFormattedLinkLabel = new Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.orRichTextBox, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.additionalInfoRichTextBox, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.buyMrcLicenseUltraButton, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.buyDrsLicenseUltraButton, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.noLicenseMainInfoRichTextBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.learnMoreUltraFormattedLinkLabel, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(50, 0, 0, 0);
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(733, 242);
            this.tableLayoutPanel1.TabIndex = 21;
            // 
            // orRichTextBox
            // 
            this.orRichTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(228)))), ((int)(((byte)(242)))));
            this.orRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.orRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.orRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.orRichTextBox.Location = new System.Drawing.Point(53, 189);
            this.orRichTextBox.Name = "orRichTextBox";
            this.orRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.orRichTextBox.Size = new System.Drawing.Size(677, 18);
            this.orRichTextBox.TabIndex = 80;
            this.orRichTextBox.Text = "    OR";
            // 
            // additionalInfoRichTextBox
            // 
            this.additionalInfoRichTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(228)))), ((int)(((byte)(242)))));
            this.additionalInfoRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.additionalInfoRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.additionalInfoRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.additionalInfoRichTextBox.Location = new System.Drawing.Point(53, 115);
            this.additionalInfoRichTextBox.Margin = new System.Windows.Forms.Padding(3, 20, 3, 20);
            this.additionalInfoRichTextBox.Name = "additionalInfoRichTextBox";
            this.additionalInfoRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.additionalInfoRichTextBox.Size = new System.Drawing.Size(677, 21);
            this.additionalInfoRichTextBox.TabIndex = 79;
            this.additionalInfoRichTextBox.Text = "Restart the Administration Console after activating the license.";
            // 
            // buyMrcLicenseUltraButton
            // 
            this.buyMrcLicenseUltraButton.Location = new System.Drawing.Point(53, 213);
            this.buyMrcLicenseUltraButton.Name = "buyMrcLicenseUltraButton";
            this.buyMrcLicenseUltraButton.Size = new System.Drawing.Size(348, 24);
            this.buyMrcLicenseUltraButton.TabIndex = 78;
            this.buyMrcLicenseUltraButton.Text = "Buy New TelneLor Mini Remote Control Centralized License";
            // 
            // buyDrsLicenseUltraButton
            // 
            this.buyDrsLicenseUltraButton.Location = new System.Drawing.Point(53, 159);
            this.buyDrsLicenseUltraButton.Name = "buyDrsLicenseUltraButton";
            this.buyDrsLicenseUltraButton.Size = new System.Drawing.Size(327, 24);
            this.buyDrsLicenseUltraButton.TabIndex = 76;
            this.buyDrsLicenseUltraButton.Text = "Buy New TelneLor Remote Support Centralized License";
            // 
            // noLicenseMainInfoRichTextBox
            // 
            this.noLicenseMainInfoRichTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(228)))), ((int)(((byte)(242)))));
            this.noLicenseMainInfoRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.noLicenseMainInfoRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.noLicenseMainInfoRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.noLicenseMainInfoRichTextBox.Location = new System.Drawing.Point(53, 3);
            this.noLicenseMainInfoRichTextBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.noLicenseMainInfoRichTextBox.Name = "noLicenseMainInfoRichTextBox";
            this.noLicenseMainInfoRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.noLicenseMainInfoRichTextBox.Size = new System.Drawing.Size(677, 70);
            this.noLicenseMainInfoRichTextBox.TabIndex = 0;
            this.noLicenseMainInfoRichTextBox.Text = "";
            this.noLicenseMainInfoRichTextBox.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.noLicenseViewRichTextBox_ContentsResized);
            this.noLicenseMainInfoRichTextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.noLicenseViewRichTextBox_LinkClicked);
            // 
            // learnMoreUltraFormattedLinkLabel
            // 
            appearance5.BorderColor = System.Drawing.Color.Transparent;
            appearance5.FontData.Name = "Microsoft Sans Serif";
            appearance5.FontData.SizeInPoints = 5F;
            appearance5.ForeColor = System.Drawing.SystemColors.GrayText;
            this.learnMoreUltraFormattedLinkLabel.Appearance = appearance5;
            this.learnMoreUltraFormattedLinkLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            appearance1.FontData.BoldAsString = "False";
            appearance1.FontData.Name = "Microsoft Sans Serif";
            appearance1.FontData.SizeInPoints = 12F;
            appearance1.ForeColor = System.Drawing.Color.RoyalBlue;
            this.learnMoreUltraFormattedLinkLabel.LinkAppearance = appearance1;
            this.learnMoreUltraFormattedLinkLabel.Location = new System.Drawing.Point(53, 73);
            this.learnMoreUltraFormattedLinkLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.learnMoreUltraFormattedLinkLabel.Name = "learnMoreUltraFormattedLinkLabel";
            this.learnMoreUltraFormattedLinkLabel.Size = new System.Drawing.Size(125, 22);
            this.learnMoreUltraFormattedLinkLabel.TabIndex = 75;
            this.learnMoreUltraFormattedLinkLabel.TabStop = true;
            this.learnMoreUltraFormattedLinkLabel.Value = "<a href=\"\">Learn more >></a>";
            appearance2.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.learnMoreUltraFormattedLinkLabel.VisitedLinkAppearance = appearance2;
            this.learnMoreUltraFormattedLinkLabel.LinkClicked += new Infragistics.Win.FormattedLinkLabel.LinkClickedEventHandler(this.learnMoreUltraFormattedLinkLabel_LinkClicked);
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

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.RichTextBox noLicenseMainInfoRichTextBox;
        private Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel learnMoreUltraFormattedLinkLabel;
        private Infragistics.Win.Misc.UltraButton buyDrsLicenseUltraButton;
        private Infragistics.Win.Misc.UltraButton buyMrcLicenseUltraButton;
        private System.Windows.Forms.RichTextBox additionalInfoRichTextBox;
        private System.Windows.Forms.RichTextBox orRichTextBox;
    }
}
