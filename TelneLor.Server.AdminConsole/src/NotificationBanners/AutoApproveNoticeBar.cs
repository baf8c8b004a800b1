/*
 * Shows a blue notice strip docked across the top of its parent, with an info icon, a label, a
 * link and a dismiss button laid out in one table row. Callers get an instance from GetBanner, set
 * the label and link text through the write-only InformationText and NavigateToText setters, and
 * attach OnNavigateToClicked to handle the link. Dismissing only hides the strip, and disposing it
 * is left to the caller.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.AdminConsole.NotificationBanners
{
    /// <summary>
    /// Notice bar for the auto-approve setting.
    /// </summary>
    /// <remarks>Access through <see cref="GetBanner()"/>. Call <see cref="UserControl.Dispose()"/> to destroy the object when done.</remarks>
    public class AutoApproveNoticeBar : UserControl
    {
        static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Invoked with no arguments when the link is clicked; if it is left null, the click does
        /// nothing.
        /// </summary>
        public Action OnNavigateToClicked;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private PictureBox pictureBoxWarning;
        private Infragistics.Win.Misc.UltraButton btnDismiss;
        private Label licenseInfoLabel;
        private LinkLabel linkOpenSettings;

        /// <summary>
        /// Sets the information text for link label.
        /// </summary>
        /// <value>The information text.</value>
        public string InformationText
        {
            set { licenseInfoLabel.Text = value; }
        }

        /// <summary>
        /// Sets the navigate to text.
        /// </summary>
        /// <value>The navigate to text.</value>
        public string NavigateToText
        {
            // Prefixes the given text with a marker, so "Settings" is shown as "» Settings".
            set { linkOpenSettings.Text = "» " + value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoApproveNoticeBar"/> class.
        /// </summary>
        /// <remarks>The constructor docks this user control to the top and makes it visible.
        /// Best accessed from the static GetBanner.</remarks>
        public AutoApproveNoticeBar()
        {
            InitializeComponent();
            Dock = DockStyle.Top;
            Visible = true;
        }

        /// <summary>
        /// Gets a new banner instance. Call Dispose() when not needed anymore.
        /// </summary>
        /// <returns>AutoApproveNoticeBar instance</returns>
        public static AutoApproveNoticeBar GetBanner()
        {
            _log.Debug("GetBanner() - creation of new banner.");
            return new AutoApproveNoticeBar();
        }

        private void buttonDismiss_Click(object sender, EventArgs e)
        {
            _log.InfoFormat("Auto-approve banner was dismissed");

            // Hides the strip without disposing it, so the instance stays alive until the caller
            // disposes it.
            Visible = false;
        }

        private void richTextBox_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            var rtb = (RichTextBox)sender;
            // Fits the box to its content plus a 5 pixel margin: a content width of 200 gives a
            // box width of 205.
            rtb.Width = e.NewRectangle.Width + 5;
        }

        private void linkOpenSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (OnNavigateToClicked != null)
                OnNavigateToClicked();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components only on explicit disposal; the base call then
            // releases the child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Table columns 1 to 4 hold the icon, label, link and button, and layout stays suspended
        /// until every child is added.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AutoApproveNoticeBar));
            tableLayoutPanel = new TableLayoutPanel();
            pictureBoxWarning = new PictureBox();
            btnDismiss = new Infragistics.Win.Misc.UltraButton();
            licenseInfoLabel = new Label();
            linkOpenSettings = new LinkLabel();
            tableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)pictureBoxWarning).BeginInit();
            SuspendLayout();
            //
            // tableLayoutPanel
            //
            resources.ApplyResources(tableLayoutPanel, "tableLayoutPanel");
            tableLayoutPanel.BackColor = Color.Transparent;
            tableLayoutPanel.Controls.Add(pictureBoxWarning, 1, 0);
            tableLayoutPanel.Controls.Add(btnDismiss, 4, 0);
            tableLayoutPanel.Controls.Add(licenseInfoLabel, 2, 0);
            tableLayoutPanel.Controls.Add(linkOpenSettings, 3, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            //
            // pictureBoxWarning
            //
            resources.ApplyResources(pictureBoxWarning, "pictureBoxWarning");
            pictureBoxWarning.Image = Resources.info_icon24x24;
            pictureBoxWarning.Name = "pictureBoxWarning";
            pictureBoxWarning.TabStop = false;
            //
            // btnDismiss
            //
            resources.ApplyResources(btnDismiss, "btnDismiss");
            btnDismiss.Name = "btnDismiss";
            btnDismiss.Click += new EventHandler(buttonDismiss_Click);
            //
            // licenseInfoLabel
            //
            resources.ApplyResources(licenseInfoLabel, "licenseInfoLabel");
            licenseInfoLabel.BackColor = Color.FromArgb(51, 153, 204);
            licenseInfoLabel.ForeColor = Color.White;
            licenseInfoLabel.Name = "licenseInfoLabel";
            //
            // linkOpenSettings
            //
            linkOpenSettings.ActiveLinkColor = Color.White;
            resources.ApplyResources(linkOpenSettings, "linkOpenSettings");
            linkOpenSettings.AutoEllipsis = true;
            linkOpenSettings.BackColor = Color.Transparent;
            linkOpenSettings.DisabledLinkColor = Color.White;
            linkOpenSettings.LinkColor = Color.White;
            linkOpenSettings.Name = "linkOpenSettings";
            linkOpenSettings.TabStop = true;
            linkOpenSettings.LinkClicked += new LinkLabelLinkClickedEventHandler(linkOpenSettings_LinkClicked);
            //
            // AutoApproveNoticeBar
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(51, 153, 204);
            Controls.Add(tableLayoutPanel);
            Name = "AutoApproveNoticeBar";
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            ((ISupportInitialize)pictureBoxWarning).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
