using System;

using ValteMex.Licensing.Framework;

namespace ValteMex.TelneLor.Licensor
{
    /// <summary>
    /// Helpers for the license types the licensing framework reports.
    /// </summary>
    internal static class LicenseHelper
    {
        /// <summary>
        /// A commercial license is one of type LICENSED_COMMERCIAL or LICENSED_MAINTENANCE, the same
        /// types Program.HasCommercialLicense counts. For these the dialogs show the maintenance
        /// end date; for any other type they show the days left.
        /// </summary>
        public static bool IsLicenseCommercial(LicenseType licenseType)
        {
            return licenseType == LicenseType.LICENSED_COMMERCIAL ||
                licenseType == LicenseType.LICENSED_MAINTENANCE;
        }
    }
}
