using System.IO;
using System.Reflection;

namespace TelneLor.Server.Common {
    /// <summary>
    /// Various file utilities in one place.
    /// </summary>
    public static class FileHelper {
        
        /// <param name="path">
        /// Relative paths end up being relative to the folder of the executing assembly.
        /// </param>
        /// <returns>Path combined with the folder of the executing assembly.</returns>
        public static string UpdatePathToInstalledPath(string path)
        {
            string exeLoc = Assembly.GetExecutingAssembly().Location;

            string exeDir = Path.GetDirectoryName(exeLoc);

            // Absolute paths come back unchanged, because Path.Combine drops the directory when
            // the second path is rooted.
            return Path.Combine(exeDir, path);
        }
    }
}
