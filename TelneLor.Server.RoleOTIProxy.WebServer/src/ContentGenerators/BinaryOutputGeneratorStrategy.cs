/*
 * Serves a file as raw bytes once its directory is found to lie inside a WebServerStaticContent
 * folder, either next to the executing assembly or under the application base directory. Generate
 * runs ValidatePermissions first and reads through the injected BinaryFileRepository only if that
 * passes; otherwise it throws UnauthorizedAccessException, which the request processor turns into
 * 403.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using TelneLor.Server.Interfaces;
using System.IO;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators
{
    internal class BinaryOutputGeneratorStrategy : IContentGeneratorStrategy
    {
        public IBinaryFileRepository BinaryFileRepository { get; set; }

        public byte[] Generate(HttpListenerContext context, string resourceName, ISWLogger log)
        {
            log.DebugFormat("HttpServer - accessing binary resource with name - {0}", resourceName);
            byte[] responseContent = null;
            if(ValidatePermissions(resourceName, log))
            {
                responseContent = BinaryFileRepository.GetFullContent(resourceName);
                // The request processor replaces this afterwards with a type derived from the
                // extension.
                context.Response.ContentType = "application/octet-stream";
            }
            else
            {
                throw new UnauthorizedAccessException("Remote user requested access to restricted path");
            }
            return responseContent;
        }

        private bool ValidatePermissions(string resourceName, ISWLogger log)
        {
            bool result = true;
            log.Debug("We need to validate if user requested allowed resource or not");

            // The assembly folder and the app-domain base can differ, so a file passes if either
            // contains it. BaseDirectory normally ends in a separator, so GetDirectoryName of
            // "C:\app\" yields "C:\app" itself.
            var allowedDirectories = new[]
                                         {
                                             Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "WebServerStaticContent"),
                                             Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), "WebServerStaticContent")
                                         };
            var logDirectories = new StringBuilder("Allowed directories: ");
            // Despite its name, this flag means one entry has already been written, so a comma
            // goes before every entry after the first.
            bool first = false;
            foreach (var dir in allowedDirectories)
            {
                if (first)
                {
                    logDirectories.Append(", ");
                }
                logDirectories.Append(dir);
                first = true;
            }
            log.Debug(logDirectories.ToString());
            // GetFullPath resolves ".." segments, so "C:\app\WebServerStaticContent\..\secret.txt"
            // yields directory C:\app and fails the check.
            string requestedResourceDirectory = Path.GetDirectoryName(Path.GetFullPath(resourceName));

            // Rejects only when no allowed root contains the directory; the outcome is logged and
            // returned as false rather than thrown here.
            if (allowedDirectories.All(x => !IsSameOrSubDirectory(requestedResourceDirectory, x)))
            {
                log.Warn(string.Format(@"Requested resource directory `{0}` is out of allowed scope of directories", requestedResourceDirectory), new UnauthorizedAccessException("Remote user requested access to restricted path"));
                result = false;
            }
            log.Debug("Validation was successfull finished");
            return result;
        }

        /// <summary>
        /// Compares ignoring case after trimming trailing separators; appending a separator before
        /// StartsWith keeps C:\app\WebServerStaticContentX from counting as inside
        /// C:\app\WebServerStaticContent.
        /// </summary>
        private static bool IsSameOrSubDirectory(string directory, string allowedDirectory)
        {
            string baseDir = Path.GetFullPath(allowedDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(directory, baseDir, StringComparison.OrdinalIgnoreCase)
                   || directory.StartsWith(baseDir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
    }
}
