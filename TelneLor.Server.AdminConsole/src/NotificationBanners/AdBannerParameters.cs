/*
 * Holds the failed-source count and the last failure time from which the sync notice banner builds
 * its message.
 */
namespace TelneLor.Server.AdminConsole.NotificationBanners {
	public class AdBannerParameters {
		/// <summary>
		/// Subtracted from DateTime.UtcNow to get the age shown; the banner appears only if this is
		/// later than its last dismissal.
		/// </summary>
		public System.DateTime LastFailedSourceTime { get; set; }
		public int AmountOfFailedSources { get; set; }

		public static AdBannerParameters GetBarParams(System.DateTime lastFailedSourceTime, int amountOfFailedSources) { return new AdBannerParameters {LastFailedSourceTime = lastFailedSourceTime, AmountOfFailedSources = amountOfFailedSources}; }
	}
}
