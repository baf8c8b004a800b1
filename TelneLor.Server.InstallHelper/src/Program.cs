using System;

using TelneLor.Server.Common;
using TelneLor.Server.Configuration.Tools.Database;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.InstallHelper
{
    /// <summary>
    /// Setup jobs the server hands off to a separate process. Database.InitDatabase starts
    /// "TelneLor.Server.InstallHelper.exe setupdb &lt;path&gt;" when the database file is missing
    /// and waits for it to end.
    /// </summary>
    internal static class Program
    {
        private const string SetupDatabaseCommand = "setupdb";

        /// <summary>
        /// Returns 0 when the job succeeded, 1 when it failed and 2 for an unknown command line.
        /// </summary>
        private static int Main(string[] args)
        {
            SWLogger.Configure(string.Empty);
            ISWLogger log = new SWLogger();

            if (args.Length == 2 && args[0] == SetupDatabaseCommand)
            {
                try
                {
                    // Creates the file, runs the embedded schema script and stores the version.
                    DatabaseOperations.CreateDatabase(args[1], log);
                    return 0;
                }
                catch (Exception)
                {
                    // CreateDatabase has already logged the exception before rethrowing it.
                    return 1;
                }
            }

            log.ErrorFormat("Unknown command line: {0}", string.Join(" ", args));
            Console.Error.WriteLine("Usage: TelneLor.Server.InstallHelper.exe {0} <database file>", SetupDatabaseCommand);
            return 2;
        }
    }
}
