/*
 * Exercises Setting and SettingList through the local data portal against the test database built
 * from the schema script's Settings rows. The tests fetch one setting and the ordered list, save a
 * changed value and read it back from the table, and check that a setting can be neither created
 * nor deleted.
 */
using System.Linq;
using System.Security;

using Csla;
using Xunit;

namespace TelneLor.Server.BusinessObjects.Tests
{
    /// <summary>
    /// Setting and SettingList on the local data portal, reading and writing the Settings table.
    /// </summary>
    public class SettingTests
    {
        public SettingTests()
        {
            TestDatabase.EnsureCreated();
            ApplicationContext.DataPortalProxy = "Local";
        }

        [Fact]
        public void ReadsSettingsFromTheirRows()
        {
            var setting = Setting.GetSetting("CW_ServerPort");
            Assert.Equal("6133", setting.Value);
            Assert.Equal("SettingValueTypeServicePortNumber", setting.ValueTypeClassname);
            Assert.Equal(4, setting.Order);

            var list = SettingList.GetSettingsList();
            // 36 is the expected number of Settings rows inserted by the script.
            Assert.Equal(36, list.Count);
            Assert.Contains(list, s => s.Name == "OTIProxy_TcpServerPort" && s.Value == "6132" && s.Visibility == Setting.VisibilityEnum.OTIProxy);
            var orders = list.Select(s => s.Order).ToList();
            // Comparing the orders with a sorted copy shows the list comes back ordered by Order.
            Assert.Equal(orders.OrderBy(o => o), orders);

            var missing = Assert.Throws<DataPortalException>(() => Setting.GetSetting("NoSuchSetting"));
            // The data portal wraps the failure, and the setting's own not-found exception is
            // carried as its BusinessException.
            Assert.IsType<Setting.SettingNotFoundException>(missing.BusinessException);
        }

        [Fact]
        public void SavesAChangedValueToItsRow()
        {
            var setting = Setting.GetSetting("MobileGateway_IdleSessionTimeout");
            setting.Value = "30";

            var saved = setting.Save();

            // Save returns a new object, so the returned copy is the one checked for IsDirty.
            Assert.False(saved.IsDirty);
            Assert.Equal("30", TestDatabase.ReadValue("MobileGateway_IdleSessionTimeout"));
            Assert.Equal("30", Setting.GetSetting("MobileGateway_IdleSessionTimeout").Value);
        }

        [Fact]
        public void NeverCreatesOrDeletesASetting()
        {
            Assert.Throws<SecurityException>(() => DataPortal.Create<Setting>());

            var setting = Setting.GetSetting("CW_ServerHost");
            setting.Delete();
            // Delete only marks the object; the refusal comes at Save, and the table still holds
            // the value it had.
            Assert.Throws<SecurityException>(() => setting.Save());
            Assert.Equal("localhost", TestDatabase.ReadValue("CW_ServerHost"));
        }
    }
}
