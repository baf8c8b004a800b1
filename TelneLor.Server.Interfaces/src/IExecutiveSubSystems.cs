using System.Threading;

namespace TelneLor.Server.Interfaces
{
    /// <summary>
    /// A role's executive: the server finds each one among its plug-ins, installs its extra items and
    /// loads its subsystems when the role is enabled.
    /// </summary>
    public interface IExecutiveSubSystems
    {
        bool Enabled { get; }

        bool IsRunning { get; set; }

        void InstallExtraItems();

        void UninstallExtraItems();

        void LoadSubsystems(CancellationToken cancellationToken, ISettingsCache settingsCache);

        void UnloadSubsystems();
    }
}
