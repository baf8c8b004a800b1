using System;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.Service
{
    /// <summary>
    /// The server program's start: -install and -uninstall set the service up with the Service
    /// Control Manager, -console runs it from the command line until Ctrl+C or Enter, and with no switch
    /// the Service Control Manager runs it.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            SWLogger.Configure(string.Empty);
            EventLogger.Instance.Initialize(new EventLogWriter(CommonConstants.EventSourceName, CommonConstants.EventLogName));

            switch (args.Length > 0 ? args[0] : null)
            {
                case "-install":
                    DWService.InstallService();
                    DWService.InstallExtraItems();
                    break;
                case "-uninstall":
                    DWService.UninstallExtraItems();
                    DWService.UnInstallService();
                    break;
                case "-console":
                    var service = new DWService();
                    Console.CancelKeyPress += (sender, e) =>
                    {
                        e.Cancel = true;
                        service.Stop();
                    };
                    // Enter on the console stops it too; with no console input it runs on.
                    new Thread(() => { if (Console.ReadLine() != null) service.Stop(); }) { IsBackground = true }.Start();
                    service.StartFromCommandline();
                    Application.Run();
                    break;
                default:
                    ServiceBase.Run(new DWService());
                    break;
            }
        }
    }
}
