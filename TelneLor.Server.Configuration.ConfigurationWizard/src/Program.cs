using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.Configuration.ConfigurationWizard.WizardCreation;
using TelneLor.Server.ConfigurationWizard.Common.Exceptions;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.ConfigurationWizard
{
    /// <summary>
    /// Starts the configuration wizard: builds it from the command line and this machine's server,
    /// then runs its window.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Mono's WCF finds the contract of a configured client end point by scanning the loaded
            // assemblies in load order, and gives up at the first whose types cannot all be loaded
            // (the server's common assembly refers to Windows-only directory services). The
            // contracts are loaded before anything else, so the scan meets them first.
            Assembly.Load("TelneLor.Server.ServiceContracts");

            Run(args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Run(string[] args)
        {
            ISWLogger logger = new SWLogger();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                var wizard = new ConfigurationWizardInitializer(args, logger).Create();

                Application.Run(new ConfigurationWizardMainForm(wizard));
            }
            catch (NotInstalledException exception)
            {
                // Nothing of the product is installed on this machine.
                logger.Error("ConfigurationWizard: " + exception.Message);
                MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception exception)
            {
                // The server's configuration file gives no connection string.
                logger.Error("ConfigurationWizard: " + exception.Message, exception);
                MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
