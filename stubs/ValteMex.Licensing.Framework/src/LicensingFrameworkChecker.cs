// Stand-in for the licence server's client (ValteMex.Licensing.Framework), always refusing:
// written from this product's callers; not the library's code.
using System;
using System.IO;
using System.Reflection;

namespace ValteMex.Licensing.Framework
{
    /// <summary>
    /// Checks that the licensing framework file an application ships is the one it runs with.
    /// </summary>
    public static class LicensingFrameworkChecker
    {
        /// <summary>
        /// Passes a message to reportCriticalMessage when the file is missing, is not this
        /// framework's assembly, or has another version than the framework loaded in the process.
        /// A relative path is taken from the application's base folder.
        /// </summary>
        public static void CheckLicensingFramework(string frameworkFilePath, Action<string> reportCriticalMessage)
        {
            if (reportCriticalMessage == null)
                throw new ArgumentNullException("reportCriticalMessage");

            string problem = FindProblem(frameworkFilePath);
            if (problem != null)
                reportCriticalMessage(problem);
        }

        private static string FindProblem(string frameworkFilePath)
        {
            if (string.IsNullOrEmpty(frameworkFilePath))
                return "No licensing framework file has been given to check.";

            string fullPath = Path.IsPathRooted(frameworkFilePath)
                ? frameworkFilePath
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, frameworkFilePath);

            if (!File.Exists(fullPath))
                return string.Format("The licensing framework '{0}' is missing.", fullPath);

            AssemblyName fileName;
            try
            {
                fileName = AssemblyName.GetAssemblyName(fullPath);
            }
            catch (Exception ex)
            {
                return string.Format("The licensing framework '{0}' cannot be read: {1}", fullPath, ex.Message);
            }

            AssemblyName loadedName = typeof(LicensingFrameworkChecker).Assembly.GetName();
            if (!string.Equals(fileName.Name, loadedName.Name, StringComparison.OrdinalIgnoreCase))
                return string.Format("'{0}' is the assembly '{1}', not the licensing framework '{2}'.", fullPath, fileName.Name, loadedName.Name);

            if (fileName.Version != loadedName.Version)
                return string.Format("The licensing framework '{0}' has version {1}, but version {2} is in use; the versions are not compatible.",
                    fullPath, fileName.Version, loadedName.Version);

            return null;
        }
    }
}
