using System;

namespace TelneLor.Server.Interfaces
{
    /// <summary>
    /// The settings held in memory by the server, with a notice when one of them changes.
    /// </summary>
    public interface ISettingsCache
    {
        event Action<ISettingChangedEventArgs> OnSettingChanged;

        ISetting GetSetting(string settingName);
    }
}
