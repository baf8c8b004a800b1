/*
 * Shows a top-docked evaluation banner for one product. GetBanner builds it with the product code
 * from BannerParameters, then calls RefreshBanner. RefreshBanner sets visibility from the licence
 * and fills the labels only while the banner is visible. The buy-now button opens a resource
 * string with Process.Start; if that fails, it logs the failure under the kept product code and
 * shows a warning.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;
using Infragistics.Win.Misc;

namespace TelneLor.Server.AdminConsole.NotificationBanners
{
    /// <summary>
    /// The evaluation banner of one licensed product: the product, the days the evaluation has
    /// left and how many users are enabled, with a buy-now button.
    /// </summary>
    public class ExtendedEvaluationNoticeBar : UserControl
    {
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Set once by the constructor and read only by the buy-now error log; RefreshBanner never
        /// changes it.
        /// </summary>
        private readonly string productCode;

        private FlowLayoutPanel flowLayoutPanel;
        private Label labelDescription;
        private Label labelDaysLeft;
        private Label labelUsersCount;
        private Label labelUsersDescription;
        private UltraButton buttonBuyNow;

        public ExtendedEvaluationNoticeBar(string productCode)
        {
            InitializeComponent();
            this.Dock = DockStyle.Top;
            this.productCode = productCode;
        }

        /// <summary>
        /// The banner shows only for an evaluation licence that is not forced hidden. An expired
        /// evaluation shows 0 days left.
        /// </summary>
        public void RefreshBanner(BannerParameters bannerParameters)
        {
            LicenseInformation licenseInformation = bannerParameters.LicenseInformation;
            // A null licence hides the banner, so the block below never dereferences it.
            Visible = licenseInformation != null && licenseInformation.IsEvaluation && !bannerParameters.ForceBannerHidden;

            if (Visible)
            {
                // Clamps negative counts, so an ExpirationDaysLeft of -3 shows 0 while 12 shows
                // 12.
                int daysLeft = Math.Max(licenseInformation.ExpirationDaysLeft, 0);
                labelDescription.Text = bannerParameters.Description;
                labelDaysLeft.Text = daysLeft.ToString(CultureInfo.CurrentCulture);
                labelUsersCount.Text = bannerParameters.EnabledUserCount.ToString(CultureInfo.CurrentCulture);
                labelUsersDescription.Text = bannerParameters.UsersDescription;
            }
        }

        /// <summary>
        /// The returned banner has already had RefreshBanner run, so its visibility and labels are
        /// set before it is added anywhere.
        /// </summary>
        public static ExtendedEvaluationNoticeBar GetBanner(BannerParameters bannerParameters)
        {
            ExtendedEvaluationNoticeBar banner = new ExtendedEvaluationNoticeBar(bannerParameters.ProductCode);
            banner.RefreshBanner(bannerParameters);
            return banner;
        }

        private void buttonBuyNow_Click(object sender, EventArgs e)
        {
            string purchaseURL = Properties.Resources.DWGUICODE_AS0_24;
            try
            {
                System.Diagnostics.Process.Start(purchaseURL);
            }
            catch (Exception ex)
            {
                // The exception does not leave the handler: it is logged and then turned into a
                // warning message.
                _log.ErrorFormat("Error opening URL [{0}] for product [{1}]. Exception: {2}", purchaseURL, productCode, ex.Message);
                string text = string.Format(Properties.Resources.DWGUICODE_OK0_26, Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(text);
            }
        }

        /// <summary>
        /// The flow panel lays out the four labels and then the button in the order they are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel = new FlowLayoutPanel();
            this.labelDescription = new Label();
            this.labelDaysLeft = new Label();
            this.labelUsersCount = new Label();
            this.labelUsersDescription = new Label();
            this.buttonBuyNow = new UltraButton();
            this.flowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.BackColor = Color.Transparent;
            this.flowLayoutPanel.Dock = DockStyle.Fill;
            this.flowLayoutPanel.Controls.Add(this.labelDescription);
            this.flowLayoutPanel.Controls.Add(this.labelDaysLeft);
            this.flowLayoutPanel.Controls.Add(this.labelUsersCount);
            this.flowLayoutPanel.Controls.Add(this.labelUsersDescription);
            this.flowLayoutPanel.Controls.Add(this.buttonBuyNow);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            // 
            // labels
            // 
            foreach (Label label in new[] { labelDescription, labelDaysLeft, labelUsersCount, labelUsersDescription })
            {
                label.AutoSize = true;
                label.ForeColor = Color.White;
                label.Margin = new Padding(3, 9, 3, 3);
            }
            this.labelDescription.Name = "labelDescription";
            this.labelDaysLeft.Name = "labelDaysLeft";
            this.labelUsersCount.Name = "labelUsersCount";
            this.labelUsersDescription.Name = "labelUsersDescription";
            // 
            // buttonBuyNow
            // 
            this.buttonBuyNow.AutoSize = true;
            this.buttonBuyNow.Name = "buttonBuyNow";
            this.buttonBuyNow.Text = "buttonBuyNow.Text";
            this.buttonBuyNow.Click += new EventHandler(this.buttonBuyNow_Click);
            // 
            // ExtendedEvaluationNoticeBar
            // 
            this.BackColor = Color.FromArgb(247, 132, 22);
            this.Controls.Add(this.flowLayoutPanel);
            this.Name = "ExtendedEvaluationNoticeBar";
            this.Size = new Size(800, 34);
            this.flowLayoutPanel.ResumeLayout(false);
            this.flowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
