/*
 * Checks the central server license for its two user license types, DRS and MRC, and reports
 * problems to the admin console user through the shared logger and message boxes. It also
 * validates folder names for global host lists. GetCentralServerLicensesViolationDetails does the
 * checking: it loads the license through GetLicenseOrThrowException when none is passed, then
 * builds a flag result from each type's status. CheckCentralServerLicensesViolation turns that
 * result into a bool. ShowCentralServerLicenseErrorsIfAny instead shows the messages built by
 * LicenseHelper together in one error dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneLor.Server.AdminConsole.RoleCentralServer.Licensing;
using TelneLor.Server.AdminConsole.AppManagement;
using System.Windows.Forms;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.Interfaces;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    internal static class RoleHelper
    {
        /// <summary>
        /// Shared by every method here; license warnings and caught exceptions are written to it.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        public static void ShowCentralServerLicenseErrorsIfAny(License centralServerLicense, IEnumerable<DisplayLicenseCase> casesToProcess)
        {
            IEnumerable<string> messages = LicenseHelper.ReportCentralServerLicensesViolation(centralServerLicense, casesToProcess);
            string combinedMessage = Utils.CombineMessages(messages);
            // When no message is produced, the combined text is empty and no dialog is shown.
            if (!String.IsNullOrEmpty(combinedMessage))
            {
                Utils.ShowErrorMessage(combinedMessage, Resources.DWGUICODE_OK0_10);
            }
        }

        /// <exception cref="LicenseNotFoundException">
        /// The license is not found.
        /// </exception>
        public static bool CheckCentralServerLicensesViolation(License centralServerLicenses, bool includeMaximum = false
            , bool validateOnlyExceeded = false, bool processException = true, Action messageHandler = null)
        {
            // True only when the details equal Both. The detail method returns Both when both
            // types are at maximum or both are exceeded, and on any caught exception. A violation
            // of just one type gives false.
            return GetCentralServerLicensesViolationDetails(centralServerLicenses
                , includeMaximum, validateOnlyExceeded, processException, messageHandler) == LicenseViolationDetails.Both;
        }

        /// <exception cref="LicenseNotFoundException">
        /// The license is not found.
        /// </exception>
        public static LicenseViolationDetails GetCentralServerLicensesViolationDetails(License centralServerLicenses, bool includeMaximum
            , bool validateOnlyExceeded = false, bool processException = true, Action messageHandler = null)
        {
            // Starts as None; each per-type finding ORs its flag in, so one call can report both
            // DRS and MRC.
            LicenseViolationDetails result = LicenseViolationDetails.None;

            // Outside admin mode nothing is loaded, checked or shown, and None is returned.
            if (!Utils.IsAdminMode)
            {
                return result;
            }

            // Loading sits inside this try, so a LicenseNotFoundException thrown during loading is
            // caught below and turned into Both.
            try
            {
                // A null argument means the current license is loaded here.
                if (centralServerLicenses == null)
                {
                    centralServerLicenses = GetLicenseOrThrowException();
                }

                // With validateOnlyExceeded set, the combined checks and the at-maximum checks are
                // skipped. Only the per-type exceeded and license-not-found checks below still
                // run.
                if (!validateOnlyExceeded)
                {
                    // Both types at maximum shows one error and returns at once, so none of the
                    // per-type messages below appear.
                    if (includeMaximum && centralServerLicenses.LicenseStatusDRS == LicenseStatus.UsersCountAtMaximum && centralServerLicenses.LicenseStatusMRC == LicenseStatus.UsersCountAtMaximum)
                    {
                        _log.Warn("The number of enabled users is maximal that Mini Remote Control and TelneLor Remote Support licenses allows.");

                        Utils.ShowMessageBox(Resources.DWGUICODE_OK0_107, MessageBoxIcon.Error, messageHandler);

                        return LicenseViolationDetails.Both;
                    }
                    // This check runs even when includeMaximum is false. When both types are
                    // exceeded, the detailed per-type messages are replaced by this single
                    // message.
                    if (centralServerLicenses.LicenseStatusDRS == LicenseStatus.UsersCountExceeded && centralServerLicenses.LicenseStatusMRC == LicenseStatus.UsersCountExceeded)
                    {
                        _log.Warn("The number of enabled users is exceeded that Mini Remote Control and TelneLor Remote Support licensed users.");

                        Utils.ShowMessageBox(Resources.DWGUICODE_OK0_108, MessageBoxIcon.Error, messageHandler);

                        return LicenseViolationDetails.Both;
                    }

                    // A type at its maximum is shown with the Information icon, yet it still sets
                    // that type's flag.
                    if (includeMaximum)
                    {
                        if (centralServerLicenses.LicenseStatusDRS == LicenseStatus.UsersCountAtMaximum)
                        {
                            _log.Warn("The number of active users is maximum that TelneLor Remote Support license allows.");

                            Utils.ShowMessageBox(Resources.DWGUICODE_OK0_103, MessageBoxIcon.Information, messageHandler);

                            result |= LicenseViolationDetails.Drs;
                        }
                        if (centralServerLicenses.LicenseStatusMRC == LicenseStatus.UsersCountAtMaximum)
                        {
                            _log.Warn("The number of active users is maximum that Mini Remote Control license allows");

                            Utils.ShowMessageBox(Resources.DWGUICODE_OK0_104, MessageBoxIcon.Information, messageHandler);

                            result |= LicenseViolationDetails.Mrc;
                        }
                    }
                }

                // For example, with validateOnlyExceeded set, DRS exceeded and MRC at maximum,
                // only this error box appears and the result is Drs.
                if (centralServerLicenses.LicenseStatusDRS == LicenseStatus.UsersCountExceeded)
                {
                    _log.Warn("The number of enabled users is exceeded for TelneLor Remote Support license.");

                    string messageToShow = LicenseHelper.FormDetailedLicenseExceededMessage(
                        Resources.DWGUICODE_OK0_105
                        , centralServerLicenses.LicenseInformationDRS
                        , LicensedUser.UserLicenseType.DRS
                        );

                    Utils.ShowMessageBox(messageToShow, MessageBoxIcon.Error, messageHandler);

                    result |= LicenseViolationDetails.Drs;
                }

                if (centralServerLicenses.LicenseStatusMRC == LicenseStatus.UsersCountExceeded)
                {
                    _log.Warn("The number of enabled users is exceeded for Mini Remote Control license.");

                    string messageToShow = LicenseHelper.FormDetailedLicenseExceededMessage(
                        Resources.DWGUICODE_OK0_106
                        , centralServerLicenses.LicenseInformationMRC
                        , LicensedUser.UserLicenseType.MRC
                        );

                    Utils.ShowMessageBox(messageToShow, MessageBoxIcon.Error, messageHandler);

                    result |= LicenseViolationDetails.Mrc;
                }

                // When only the DRS license is missing, enabled DRS users are counted. If there
                // are any, for example 3, a message formatted with 3 is logged and shown. The
                // result flags are not changed by this check.
                if (centralServerLicenses.LicenseStatusDRS == LicenseStatus.LicenseNotFound && centralServerLicenses.LicenseStatusMRC != LicenseStatus.LicenseNotFound)
                {
                    int drsUsers = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledOnly
                        , LicensedUser.UserLicenseType.DRS);
                    if (drsUsers > 0)
                    {
                        string message = String.Format(Resources.DWGUICODE_RS0_11, drsUsers);
                        _log.Warn(message);
                        Utils.ShowMessageBox(message, MessageBoxIcon.Error, messageHandler);
                    }
                }
                // This mirrors the check above for a missing MRC license with enabled MRC users,
                // and it also leaves the result unchanged.
                if (centralServerLicenses.LicenseStatusDRS != LicenseStatus.LicenseNotFound && centralServerLicenses.LicenseStatusMRC == LicenseStatus.LicenseNotFound)
                {
                    int mrcUsers = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledOnly
                        , LicensedUser.UserLicenseType.MRC);
                    if (mrcUsers > 0)
                    {
                        string message = String.Format(Resources.DWGUICODE_OH0_5, mrcUsers);
                        _log.Warn(message);
                        Utils.ShowMessageBox(message, MessageBoxIcon.Error, messageHandler);
                    }
                }
            }
            catch (Exception exc)
            {
                _log.Error("Exception occured during Checking DRS/MRC license violation.", exc);

                // When processException is false, the exception dialog is suppressed, but the
                // error is still logged and Both is still returned.
                if (processException)
                {
                    AppExceptionHandler.ShowThreadExceptionDialog(exc);
                }

                // Any failure counts as a full violation, so CheckCentralServerLicensesViolation
                // reports true.
                result = LicenseViolationDetails.Both;
            }

            return result;
        }

        /// <exception cref="LicenseNotFoundException">
        /// The license is not found.
        /// </exception>
        public static License GetLicenseOrThrowException()
        {
            License centralServerLicense = License.GetLicense();
            // The exception is thrown only when both types are not found. A license with just one
            // type present is returned as it is.
            if (centralServerLicense.LicenseStatusDRS == LicenseStatus.LicenseNotFound && centralServerLicense.LicenseStatusMRC == LicenseStatus.LicenseNotFound)
            {
                throw new LicenseNotFoundException();
            }
            return centralServerLicense;
        }

        public static class GlobalHostLists
        {

            /// <summary>
            /// Returns true with message left null for a valid name. Otherwise it returns false
            /// with a message listing the problems.
            /// </summary>
            public static bool ValidateFolderName(string proposedValue, out string message)
            {
                message = null;

                // List to be populated with invalid char messages
                List<string> invalidChars = new List<String>();

                // The call fills invalidChars with one message per problem it finds.
                Boolean isValid = HostList.IsValidForFolderNameField(proposedValue, invalidChars);
                if (!isValid)
                {
                    // The joined problem messages go one per line, and a newline is also passed to
                    // the format string.
                    message = String.Format(Resources.DWGUICODE_AS0_20, Environment.NewLine, String.Join(Environment.NewLine, invalidChars));
                }

                return isValid;
            }
        }
    }
}
