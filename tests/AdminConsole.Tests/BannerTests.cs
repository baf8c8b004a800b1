using System;
using System.Reflection;
using System.Runtime.Serialization;
using TelneLor.Server.AdminConsole.NotificationBanners;
using Xunit;

namespace TelneLor.Server.AdminConsole.Tests
{
    /// <summary>
    /// The maintenance banner warns during the last 90 days of maintenance and shows the expired
    /// notice for 30 days after it ends. The control is not created; only its rule is called.
    /// </summary>
    public class BannerTests
    {
        private static string VisibilityFor(int daysLeft)
        {
            var bar = FormatterServices.GetUninitializedObject(typeof(ExtendedMaintenanceNoticeBar));
            var rule = typeof(ExtendedMaintenanceNoticeBar).GetMethod("GetVisibility", BindingFlags.NonPublic | BindingFlags.Instance);
            return rule.Invoke(bar, new object[] { daysLeft }).ToString();
        }

        [Theory]
        [InlineData(91, "Outside")]
        [InlineData(90, "DaysLeft")]
        [InlineData(0, "DaysLeft")]
        [InlineData(-1, "Expired")]
        [InlineData(-30, "Expired")]
        [InlineData(-31, "Outside")]
        public void MaintenanceBannerStateFollowsTheDaysLeft(int daysLeft, string state)
        {
            Assert.Equal(state, VisibilityFor(daysLeft));
        }
    }
}
