/*
 * Turns license check outcomes into exceptions: a status or a missing license that blocks use is
 * logged as an error and thrown, while acceptable outcomes return normally. One static logger is
 * shared by every call.
 */
using System;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.Licensing
{
    public class LicenseExceptionHelper
    {
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Returns only for UsersCountInLimit, or for UsersCountAtMaximum when
        /// ignoreUsersCountAtMaximum is true; any value not handled by a case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void ThrowOnLicenseViolation(LicenseStatus licenseStatus, bool ignoreUsersCountAtMaximum = false)
        {
            _log.Debug("ThrowOnLicenseViolation() called");

            switch (licenseStatus)
            {
                case LicenseStatus.LicenseNotFound:
                    _log.Error("Valid license not found.");
                    throw new LicenseNotFoundException();

                case LicenseStatus.UsersCountAtMaximum:
                    // Passing true lets a caller go on when the seat count is exactly at the
                    // maximum, never when it is above it.
                    if (!ignoreUsersCountAtMaximum)
                    {
                        _log.Error("Enabled users count equals license maximum seats count.");
                        throw new UsersCountFullLicenseException();
                    }

                    _log.Debug("Exception UsersCountFullLicenseException has been ignored.");
                    break;

                case LicenseStatus.UsersCountExceeded:
                    _log.Error("Enabled users count is greater than license maximum seats count.");
                    throw new UsersCountExceededLicenseException();

                case LicenseStatus.UsersCountInLimit:
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(licenseStatus), "Unknown license status: " + licenseStatus);
            }
        }

        /// <summary>
        /// A null licenseInformation means no valid license; any non-null value returns without
        /// further checks.
        /// </summary>
        public static void ThrowOnLicenseNotFound(LicenseInformation licenseInformation)
        {
            _log.Debug("ThrowOnLicenseNotFound() called");

            if (licenseInformation == null)
            {
                _log.Error("Valid DMG license not found.");
                throw new LicenseNotFoundException();
            }
        }
    }
}
