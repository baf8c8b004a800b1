/*
 * Integer setting value type whose AfterSettingChanged override is empty, so no after-change step
 * runs here.
 */
using TelneLor.Server.BusinessObjects;

namespace TelneLor.Server.AdminConsole
{
    public class SettingValueTypeIntegerNeedRestart : SettingValueTypeInteger
    {
        public SettingValueTypeIntegerNeedRestart(Setting setting) : base(setting)
        {
        }

        public override void AfterSettingChanged()
        {
        }
    }
}
