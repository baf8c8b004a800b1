using TelneLor.Server.Common.Licensing;

namespace TelneLor.Server.AdminConsole.NotificationBanners
{
    /// <summary>
    /// What the evaluation and maintenance banners of one licensed product show.
    /// </summary>
    public class BannerParameters
    {
        /// <summary>
        /// The product's licence; null when none is found.
        /// </summary>
        public LicenseInformation LicenseInformation { get; set; }

        /// <summary>
        /// The product's name as the banners show it.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The product code the renew link and the remind-me-later date are kept under.
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// The text shown beside the count of enabled users.
        /// </summary>
        public string UsersDescription { get; set; }

        public int EnabledUserCount { get; set; }

        /// <summary>
        /// Hides the evaluation banner whatever the licence says.
        /// </summary>
        public bool ForceBannerHidden { get; set; }

        public static BannerParameters GetBarParams(LicenseInformation licenseInformation, string description, string productCode, string usersDescription, int enabledUserCount)
        {
            return new BannerParameters
            {
                LicenseInformation = licenseInformation,
                Description = description,
                ProductCode = productCode,
                UsersDescription = usersDescription,
                EnabledUserCount = enabledUserCount
            };
        }
    }
}
