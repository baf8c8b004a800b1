using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace TelneLor.Server.Service
{
    /// <summary>
    /// The installer that AssemblyInstaller finds in this program: it registers DWService with the
    /// Service Control Manager under its installed name, started automatically as LocalSystem.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller
            {
                ServiceName = DWService.InstalledServiceName,
                DisplayName = DWService.InstalledServiceName,
                StartType = ServiceStartMode.Automatic
            });
        }
    }
}
