/*
 * Shows a dismissible banner about maintenance expiry for one product code, docked at the top of
 * its parent. RefreshBanner decides whether it is visible from an app.config switch, the license
 * (non-evaluation only) and a per-product reminder date kept in the current user's registry, then
 * picks one of three states from the days left. The button handlers open links built from resource
 * strings, store a reminder date, or remember a close for the current state. The close flags and
 * the activation key live only in this instance between refreshes, and GetBanner builds and
 * refreshes a banner in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using TelneLor.Server.Common;
using TelneLor.Server.AdminConsole.Properties;
using System.Configuration;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces; 
using TelneLor.Server.AdminConsole;
using System.Globalization;

namespace TelneLor.Server.AdminConsole.NotificationBanners
{
    public partial class ExtendedMaintenanceNoticeBar : UserControl
    {
        private static readonly ISWLogger _log = new SWLogger();
        /// <summary>
        /// Key under HKEY_CURRENT_USER that holds one reminder value per product; both the reminder
        /// write and the reminder check use this path.
        /// </summary>
        const string registryKey = @"Software\TelneLor Development\Administration Console\Bars";
        /// <summary>
        /// Value name per product: a product code of ABC gives ABCremindAfterDays.
        /// </summary>
        const string registryKeyForBannerFormat = "{0}remindAfterDays";
        /// <summary>
        /// Days added to today when the user asks to be reminded later; the banner stays hidden
        /// until that date is reached.
        /// </summary>
        const int RemindMeAfterDaysCount = 15;

        /// <summary>
        /// Display state derived from the days left; Outside hides the banner and clears any
        /// earlier close.
        /// </summary>
        private enum Visibility
        {
            Outside,
            DaysLeft,
            Expired,
        }
        /// <summary>
        /// Set by the close button and kept only in memory, so a closed banner stays hidden on
        /// later refreshes in the same state until the state passes through Outside.
        /// </summary>
        bool _closedWhenExpired;
        bool _closedWhenDaysLeft;
        private string _licenseActivationKey = string.Empty;
        /// <summary>
        /// Defaults to true, and stays true only when reading or converting the app setting throws.
        /// </summary>
        private readonly bool _showMaintenanceBanner = true;

        /// <summary>
        /// Set once an expired message is shown; the close button uses it to choose which close
        /// flag to set.
        /// </summary>
        bool isExpiredMessage;
        private String productCode;
        private String registerKeyForBanner;

        static readonly string renewNowLink = Properties.Resources.DWGUICODE_AS0_34;
        static readonly string CustomerPortalLink = Properties.Resources.DWGUICODE_AS0_35;
        static readonly string moreDetailsLink = Properties.Resources.DWGUICODE_AS0_36;

        public ExtendedMaintenanceNoticeBar(String productCode)
        {
            InitializeComponent();
            this.Dock = DockStyle.Top;
            this.productCode = productCode;
            this.registerKeyForBanner = String.Format(registryKeyForBannerFormat, productCode);
            try
            {
                // Read once per instance; a value Convert.ToBoolean rejects is logged and the
                // default of true is kept.
                string bannerSetting = ConfigurationManager.AppSettings["ShowMaintenanceBanner"];
                _showMaintenanceBanner = Convert.ToBoolean(bannerSetting);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error retrieving ShowMaintenanceBanner setting from app.config. Default value of [{0}] will be used. Exception: {1}",
                        _showMaintenanceBanner, ex.Message);
            }
        }

        /// <summary>
        /// Call again whenever license data changes; the banner is hidden unless the switch is on,
        /// the license exists and is not an evaluation, and no reminder date lies in the future.
        /// </summary>
        public void RefreshBanner(LicenseInformation licenseInformation, string description)
        {
            // is banner to be visible
            bool nextVisibility = _showMaintenanceBanner && licenseInformation != null &&
                !licenseInformation.IsEvaluation && VerifyRemindMeLaterDate();

            if (nextVisibility)
            {
                _licenseActivationKey = licenseInformation.ActivationKey;

                // For example, 45 days left gives DaysLeft and -10 gives Expired.
                Visibility newVisibility = GetVisibility(licenseInformation.MaintenanceExpirationDaysLeft);
                switch (newVisibility)
                {
                    case Visibility.Outside:
                        this.Visible = false;
                        _closedWhenExpired = false;
                        _closedWhenDaysLeft = false;
                        break;

                    case Visibility.DaysLeft:
                        this.Visible = !_closedWhenDaysLeft;
                        // When the banner stays hidden, its text and icons are left as they were.
                        if (!this.Visible) break;
                        labelDaysLeft.Visible = true;
                        licenseInfoRichTextBox.Rtf = string.Format(Resources.DWGUICODE_OK0_100, description);
                        labelDaysLeft.Text = licenseInformation.MaintenanceExpirationDaysLeft.ToString(CultureInfo.CurrentCulture);
                        pictureBoxWarning.Visible = false;
                        break;

                    case Visibility.Expired:
                        this.Visible = !_closedWhenExpired;
                        if (!this.Visible) break;
                        isExpiredMessage = true;
                        licenseInfoRichTextBox.Rtf = string.Format(Resources.DWGUICODE_OK0_101, description);
                        pictureBoxError.Visible = false;
                        labelDaysLeft.Visible = false;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("visibility", "Unknown visibility " + newVisibility);
                }
            }
            else
            {
                this.Visible = false;
            }
        }

        /// <summary>
        /// Both ranges are inclusive: 0 to 90 gives DaysLeft, -1 to -30 gives Expired, and 91 or
        /// -31 gives Outside.
        /// </summary>
        Visibility GetVisibility(int daysLeft)
        {
            if ((daysLeft >= 0) && (daysLeft <= 90))
            {
                return Visibility.DaysLeft;
            }
            else if ((daysLeft < 0) && (Math.Abs(daysLeft) <= 30))
            {
                return Visibility.Expired;
            }
            return Visibility.Outside;
        }

        void linkMoreDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A failure to launch the link is logged and shown to the user instead of escaping the
            // event handler.
            try
            {
                System.Diagnostics.Process.Start(moreDetailsLink);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}",
                    moreDetailsLink,ex.Message);
                string info = string.Format(Resources.DWGUICODE_OK0_29, moreDetailsLink,
                    Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(info);
            }
        }

        private void buttonRenewNow_Click(object sender, EventArgs e)
        {
            // The format receives the product code, then the activation key saved by the last
            // visible RefreshBanner is appended; it is empty if no such refresh has run.
            string url = String.Format(renewNowLink, productCode) + _licenseActivationKey;
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}",url,ex.Message);
                string info = string.Format(Resources.DWGUICODE_OK0_26,
                    Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(info);
            }
        }

        private void buttonRemindMeLater_Click(object sender, EventArgs e)
        {
            try
            {
                using (RegistryKey rk = OpenOrCreateKey(registryKey))
                {
                    // Stored as a QWord file time of today plus 15 days: clicking on the 1st hides
                    // the banner through the 15th, and VerifyRemindMeLaterDate shows it again from
                    // the 16th.
                    rk.SetValue(registerKeyForBanner, DateTime.Today.AddDays(RemindMeAfterDaysCount).ToFileTime(), RegistryValueKind.QWord);
                }
            }
            catch (UnauthorizedAccessException)
            {
                _log.Warn("You don't have enough permissions to write data in registry");
            }
            catch (Exception ex)
            {
                _log.Error("An exception has been thrown.", ex);
            }

            // The banner is removed from its parent even when the registry write failed.
            CloseBanner();
        }

        /// <summary>
        /// Opens the key writable, and creates it with read-write access to the subtree when it
        /// does not exist yet.
        /// </summary>
        RegistryKey OpenOrCreateKey(string path)
        {
            return Registry.CurrentUser.OpenSubKey(path, true)
                   ?? Registry.CurrentUser.CreateSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree);
        }

        /// <summary>
        /// Returns true, meaning show, when the key or value is absent or when today has reached
        /// the stored date; the key is opened read-only here.
        /// </summary>
        bool VerifyRemindMeLaterDate()
        {
            using (var rk = Registry.CurrentUser.OpenSubKey(registryKey))
            {
                // If registry key doesn't exist or value doesn't exist. Then banner should be shown.
                if (rk == null || !rk.GetValueNames().Any((name) => name.Equals(registerKeyForBanner)))
                {
                    return true;
                }
                var fileTime = (long)rk.GetValue(registerKeyForBanner, -1);
                if (fileTime == -1)
                {
                    return true;
                }
                // FromFileTime converts back to local time, matching ToFileTime on write, so the
                // comparison is between local dates.
                var tempDate = DateTime.FromFileTime(fileTime);
                return (DateTime.Compare(DateTime.Today,tempDate) >=0);
            }
        }

        private void buttonAlreadyPaid_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(CustomerPortalLink);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}",
                CustomerPortalLink,ex.Message);
                string info = string.Format(Resources.DWGUICODE_OK0_29, CustomerPortalLink, 
                    Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(info);
            }
        }

        private void closeUltraButton_Click(object sender, EventArgs e)
        {
            // Only the flag for the current message is set, so a banner closed during DaysLeft can
            // reappear once the license moves to Expired.
            if (isExpiredMessage)
            {
                _closedWhenExpired = true;
            }
            else
            {
                _closedWhenDaysLeft = true;
            }

            CloseBanner();
        }

        /// <summary>
        /// Removal happens only when the parent is a TableLayoutPanel; with any other parent the
        /// banner stays where it is.
        /// </summary>
        void CloseBanner()
        {
            TableLayoutPanel parent = this.Parent as TableLayoutPanel;
            if (parent != null)
            {
                parent.Controls.Remove(this);
            }
        }

        /// <summary>
        /// Builds a banner for the product and applies the license in one step, so the returned
        /// banner already reflects the license state.
        /// </summary>
        public static ExtendedMaintenanceNoticeBar GetBanner(BannerParameters bannerParameters)
        {
            ExtendedMaintenanceNoticeBar banner = new ExtendedMaintenanceNoticeBar(bannerParameters.ProductCode);
            banner.RefreshBanner(bannerParameters.LicenseInformation, bannerParameters.Description);
            return banner;
        }
        /// <summary>
        /// Sets the read-only box to its content width plus 5 pixels each time the formatted text
        /// changes size, so the box grows or shrinks with the message.
        /// </summary>
        void richTextBox_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            RichTextBox rtb = (RichTextBox)sender;
            rtb.Width = e.NewRectangle.Width + 5;
        }
    }
}
