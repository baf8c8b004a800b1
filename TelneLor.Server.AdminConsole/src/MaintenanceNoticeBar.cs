/*
 * A user control banner that warns about expiring or expired maintenance on a non-evaluation
 * license. The host calls RefreshBanner with license data and the administrator flag.
 * GetVisibility sorts the days left into a state, and the matching icons and labels are shown. The
 * close icon records a per-state dismissal that later refreshes respect. The link and buttons open
 * URLs taken from resources, with the renew URL extended by the stored activation key.
 */
using System;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using System.Configuration;

namespace TelneLor.Server.AdminConsole
{
    public partial class MaintenanceNoticeBar : UserControl
    {
        /// <summary>
        /// Set only by a refresh that passes the visibility check. Until then, buttonRenewNow_Click
        /// appends an empty string to its URL.
        /// </summary>
        private string _licenseActivationKey = string.Empty;

        private enum Visibility
        {
            Outside,
            DaysLeft,
            Expired
        }

        /// <summary>
        /// Dismissal flags, one per banner state, set by pictureBoxClose_Click. They are cleared
        /// only when a refresh finds the days left outside both windows, so a dismissed state stays
        /// hidden across refreshes until then.
        /// </summary>
        private bool _closedWhenExpired;
        private bool _closedWhenDaysLeft;

        private static readonly ISWLogger _log = new SWLogger();

        private readonly bool _showMaintenanceBanner = true;

        public MaintenanceNoticeBar()
        {
            InitializeComponent();
            try
            {
                // A missing key yields null, which Convert.ToBoolean turns into false. A value
                // that is not a boolean throws, and the field keeps its initial true.
                string showMaintenanceBanner = ConfigurationManager.AppSettings["ShowMaintenanceBanner"];
                _showMaintenanceBanner = Convert.ToBoolean(showMaintenanceBanner);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error retrieving ShowMaintenanceBanner setting from app.config. Default value of [{0}] will be used. Exception: {1}", _showMaintenanceBanner, ex.Message);
            }
        }

        public void RefreshBanner(Common.Licensing.LicenseInformation licenseInformation, bool administratorMode)
        {
            // Showing the banner needs the setting on, administrator mode, a license object and a
            // non-evaluation license. Otherwise the control is hidden and the dismissal flags are
            // left untouched.
            bool visible = _showMaintenanceBanner && (administratorMode != false) && licenseInformation != null && !licenseInformation.IsEvaluation;

            if (visible)
            {
                _licenseActivationKey = licenseInformation.ActivationKey;

                Visibility visibility = GetVisibility(licenseInformation.MaintenanceExpirationDaysLeft);

                switch (visibility)
                {
                    case Visibility.Outside:
                        Visible = false;
                        _closedWhenExpired = false;
                        _closedWhenDaysLeft = false;
                        break;

                    case Visibility.DaysLeft:

                        // Visible is assigned before the check so that a dismissed state hides the
                        // whole control on every refresh.
                        Visible = !_closedWhenDaysLeft;

                        // When this state was dismissed, the child controls keep whatever the
                        // previous refresh set.
                        if (!Visible) break;

                        pictureBoxWarning.Visible = true;
                        labelDaysLeft.Visible = true;
                        labelMessageDaysLeft.Visible = true;

                        pictureBoxError.Visible = false;
                        labelMessageExpired.Visible = false;

                        labelDaysLeft.Text = licenseInformation.MaintenanceExpirationDaysLeft.ToString(System.Globalization.CultureInfo.CurrentCulture);
                        break;

                    case Visibility.Expired:

                        Visible = !_closedWhenExpired;

                        if (!Visible) break;

                        pictureBoxWarning.Visible = false;
                        labelDaysLeft.Visible = false;
                        labelMessageDaysLeft.Visible = false;

                        pictureBoxError.Visible = true;
                        labelMessageExpired.Visible = true;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("visibility", "Unknown visibility " + visibility);
                }
            }
            else
            {
                Visible = false;
            }
        }

        /// <summary>
        /// Classifies the days left by inclusive bounds. For example, 0 and 90 give DaysLeft, 91
        /// gives Outside, -1 and -30 give Expired, and -31 gives Outside.
        /// </summary>
        private Visibility GetVisibility(int daysLeft)
        {
            if (daysLeft >= 0 && daysLeft <= 90)
            {
                return Visibility.DaysLeft;
            }
            if (daysLeft < 0 && Math.Abs(daysLeft) <= 30)
            {
                return Visibility.Expired;
            }
            return Visibility.Outside;
        }

        private void linkMoreDetails_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string url = Properties.Resources.DWGUICODE_AS0_29;
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", url, ex.Message);
                // This format takes the URL, a line break and the exception message. The renew
                // handler's message uses a different resource without the URL.
                string errorMessage = string.Format(Properties.Resources.DWGUICODE_OK0_29, url, Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(errorMessage);
            }
        }

        private void buttonRenewNow_Click(object sender, EventArgs e)
        {
            string url = Properties.Resources.DWGUICODE_AS0_30;
            // The activation key is appended as is, with no separator added here.
            url += _licenseActivationKey;
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", url, ex.Message);
                string errorMessage = string.Format(Properties.Resources.DWGUICODE_OK0_26, Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(errorMessage);
            }
        }

        private void buttonAlreadyPaid_Click(object sender, EventArgs e)
        {
            string url = Properties.Resources.DWGUICODE_AS0_33;
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", url, ex.Message);
                string errorMessage = string.Format(Properties.Resources.DWGUICODE_OK0_29, url, Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(errorMessage);
            }
        }

        private void pictureBoxClose_Click(object sender, EventArgs e)
        {
            // The expired label is visible only while the expired state is shown, so it decides
            // which dismissal flag to set.
            if (labelMessageExpired.Visible)
            {
                _closedWhenExpired = true;
            }
            else
            {
                _closedWhenDaysLeft = true;
            }
            Visible = false;
        }
    }
}
