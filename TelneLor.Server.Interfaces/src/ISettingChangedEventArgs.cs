namespace TelneLor.Server.Interfaces
{
    /// <summary>
    /// What a settings cache tells its subscribers when a setting changes.
    /// </summary>
    public interface ISettingChangedEventArgs
    {
        ISetting NewSetting { get; }

        ISetting OldSetting { get; }

        string SettingName { get; }
    }
}
