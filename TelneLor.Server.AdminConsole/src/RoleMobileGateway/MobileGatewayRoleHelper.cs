/*
 * Looks up the current license and, in admin mode, checks whether the count of enabled users
 * exceeds or has reached the licensed maximum, warning the user in a message box. When the checker
 * is given no license, it gets one from the getter, which throws if none is found. That exception,
 * like any other, lands in the catch block, where it is logged, optionally shown in an exception
 * dialog, and reported as a violation. The checker returns true whenever it raised a warning or
 * handled an error.
 */
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;
using System;
using System.Windows.Forms;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.AdminConsole.RoleMobileGateway
{
    public class MobileGatewayRoleHelper
    {
        /// <summary>
        /// Returns the license for any status other than LicenseNotFound, including exceeded or
        /// full ones, leaving callers to judge those statuses.
        /// </summary>
        public static License GetMobileGatewayLicenseOrThrowException()
        {
            License license = License.GetLicense();

            if (license.LicenseStatus == LicenseStatus.LicenseNotFound)
                throw new LicenseNotFoundException();

            return license;
        }

        /// <summary>
        /// Static logger shared by every call of the checker.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Checks DMG license violation.
        /// </summary>
        /// <param name="gatewayLicense">DMG <see cref="License"/>. If parameter is null, will be selected during checking</param>
        /// <param name="includeMaximum">Checks max licensed user count reach</param>
        /// <param name="processException">Is exception processed</param>
        /// <param name="messageHandler">Message pre-handler</param>
        /// <returns>True if license violation occurs, otherwise false.</returns>
        public static bool CheckMobileGatewayLicenseViolation(License gatewayLicense, bool includeMaximum,
            bool processException = true, Action messageHandler = null)
        {
            // Outside admin mode the check is skipped without fetching a license and reports no
            // violation.
            if (!Utils.IsAdminMode)
                return false;

            try
            {
                _log.Debug("Checking license violation.");

                if (gatewayLicense == null)
                    gatewayLicense = GetMobileGatewayLicenseOrThrowException();

                var licenseStatus = gatewayLicense.LicenseStatus;

                if (licenseStatus == LicenseStatus.UsersCountExceeded)
                {
                    var licenseInformation = gatewayLicense.LicenseInformation;
                    var maxCount = (int)licenseInformation.MaxEnabledUsers;
                    var usersEnabled = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledUsers);
                    // For example, 12 enabled users against a maximum of 10 gives an excess of 2,
                    // shown in the message with both counts.
                    var exceeding = usersEnabled - maxCount;
                    _log.WarnFormat("License violated - Enabled users count {0}, max enabled users count {1}.", usersEnabled, maxCount);

                    var message = string.Format(Properties.Resources.DWGUICODE_OK0_48, usersEnabled, maxCount, exceeding);

                    // The handler runs before the modal warning box, so the caller can act before
                    // the user sees it.
                    if (messageHandler != null)
                        messageHandler();

                    MessageBox.Show(message, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                    return true;
                }

                // A license at its maximum counts as a violation only when includeMaximum is set;
                // otherwise the method falls through to false.
                if (includeMaximum && licenseStatus == LicenseStatus.UsersCountAtMaximum)
                {
                    _log.Warn("License used fully.");

                    if (messageHandler != null)
                        messageHandler();

                    MessageBox.Show(Properties.Resources.DWGUICODE_OK0_99, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                    return true;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during Checkin DMG license violation.", ex);

                if (processException)
                    AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);

                // Any failure, including a missing license, is reported as a violation even when
                // processException suppresses the dialog.
                return true;
            }

            return false;
        }
    }
}
