using System;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.AdminConsole.Properties;

namespace TelneLor.Server.AdminConsole.NotificationBanners {
	/// <summary>
	/// Notification bar that is displayed when ad sync sources fail.
	/// </summary>
	public partial class ExtendedAdSyncNoticeBar : UserControl {
		/// <summary>
		/// Logger instance.
		/// </summary>
		private static readonly ISWLogger _log = new SWLogger();

		/// <summary>
		/// When was the last time that this banner was dismissed.
		/// </summary>
		private static DateTime LastDismissedDateTime { get; set; }

		/// <summary>
		/// MinValue means never dismissed, so any failure time passes the check in RefreshBanner.
		/// </summary>
		static ExtendedAdSyncNoticeBar() {
			LastDismissedDateTime = DateTime.MinValue;
		}

		/// <summary>
		/// Default ctor.
		/// </summary>
		public ExtendedAdSyncNoticeBar() {
			InitializeComponent();
			Dock = DockStyle.Top;
		}

		private static string Message(int amountOfFailedSources, DateTime lastFailedSourceTime) {
			// Expects a UTC time. For example, 1 day 5 h shows as 1 day, 3 h 40 min as 3 hours,
			// and 45 min as 45 minutes.
			TimeSpan timeSpan = DateTime.UtcNow - lastFailedSourceTime;

			if (timeSpan.Days > 0) { return string.Format(Resources.DWGUICODE_VI0_1, amountOfFailedSources, string.Format(Resources.DWGUICODE_VI0_4, timeSpan.Days)); }

			if (timeSpan.Hours > 0) { return string.Format(Resources.DWGUICODE_VI0_1, amountOfFailedSources, string.Format(Resources.DWGUICODE_VI0_3, timeSpan.Hours)); }

			return string.Format(Resources.DWGUICODE_VI0_1, amountOfFailedSources, string.Format(Resources.DWGUICODE_VI0_2, (int) timeSpan.TotalMinutes));
		}

		/// <summary>
		/// Update the status bar contents based on new parameters. If new parameters are null, hide the message bar.
		/// The message bar will also not be displayed if the new parameters were requested before the last dismissal time.
		/// </summary>
		/// <param name="bannerParameters">New notification bar parameters.</param>
		public void RefreshBanner(AdBannerParameters bannerParameters) {
			_log.Debug("RefreshBanner() - Updating data on the banner");
			if (bannerParameters == null) {
				Visible = false;
				return;
			}

			// Do not update the display if the banner was recently dismissed
			Visible = bannerParameters.LastFailedSourceTime > LastDismissedDateTime;

			// The stamp is static and shared by every banner, so a failure no later than the last
			// dismissal stays hidden.
			if (!Visible) return;

			// Clear the stamp once a newer failure shows, so later refreshes display any failure
			// time again.
			LastDismissedDateTime = DateTime.MinValue;

			string message = Message(bannerParameters.AmountOfFailedSources,
			                         bannerParameters.LastFailedSourceTime);
			_log.Info(message);
			// The text is set as RTF, so the resource formats must produce valid RTF.
			adFailInfoRichTextBox.Rtf = message;
		}

		/// <summary>
		/// Close the notification bar and "stamp" its dismissal time.
		/// </summary>
		private void buttonDismiss_Click(object sender, EventArgs e) {
			// UTC to match LastFailedSourceTime. It hides every banner instance until a newer
			// failure arrives.
			LastDismissedDateTime = DateTime.UtcNow;
			_log.InfoFormat("Ad sync banner was dismissed at: {0}", LastDismissedDateTime.ToString("G"));
			Visible = false;
		}

		/// <summary>
		/// Generates a banner with new parameters.
		/// </summary>
		/// <param name="bannerParameters">New notification bar parameters.</param>
		public static ExtendedAdSyncNoticeBar GetBanner(AdBannerParameters bannerParameters) {
			_log.Debug("GetBanner() - creation of new banner.");
			var banner = new ExtendedAdSyncNoticeBar();
			// Applies the dismissal check, so a new banner may start hidden.
			banner.RefreshBanner(bannerParameters);
			return banner;
		}

		/// <summary>
		/// Resize the banner to fit the new text size
		/// </summary>
		private void richTextBox_ContentsResized(object sender, ContentsResizedEventArgs e) { ((RichTextBox) sender).Width = e.NewRectangle.Width + 5; }

		/// <summary>
		/// Open ad source manager on link click.
		/// </summary>
		private void linkOpenAdSourceMgr_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			try {
				_log.Info("Opening Ad source manager");
				var adSyncMgr = new RoleCentralServer.AdSyncManagerForm();
				adSyncMgr.ShowDialog();
			} catch (Exception ex) {
				_log.ErrorFormat("Error opening AD source manager. Exception: {0}", ex.Message);
				AppManagement.AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
			}
		}
	}
}
