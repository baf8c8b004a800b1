/*
 * Exports a host-list folder to a file on a background task. The public entry starts a worker that
 * fetches the folder's export text from the server, then writes it to the given path, replacing
 * any existing file. Fetch and write failures are logged and rethrown, so they end up as the
 * returned task's fault. A failed write also tries to remove the partly written file.
 */
#region

using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

#endregion

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    internal static class HostExportHelper
    {
        public static Task ExportToFile(Guid folderId, string folderName, string fileNameWithPath, ISWLogger logger)
        {
            // Passing CancellationToken.None means the task cannot be cancelled. Exceptions from
            // the worker are stored in the returned task, so callers see them only by awaiting or
            // inspecting it.
            var t = Task.Factory.StartNew(() => ExportToFileImpl(folderId, folderName, fileNameWithPath, logger),
                                          CancellationToken.None);
            return t;
        }

        private static string GetExportFileContent(Guid folderId, string folderName, ISWLogger logger)
        {
            string exportFileContent = null;
            try
            {
                logger.InfoFormat(@"Getting export file content for the folder '{0}' from the server.",
                                  folderName);
                exportFileContent = HostList.ExportHostList(folderId);
            }
            catch (Exception ex)
            {
                logger.Error(
                    String.Format(@"Failed to get export file content for the folder '{0}' from the server.", folderName),
                    ex);
                // Rethrowing ends the export before any file is opened, so a fetch failure leaves
                // the target path untouched.
                throw;
            }

            return exportFileContent;
        }

        private static void DeleteFile(string fileNameWithPath, ISWLogger logger)
        {
            try
            {
                var exists = File.Exists(fileNameWithPath);
                if (exists)
                {
                    File.Delete(fileNameWithPath);
                }
            }
            catch (Exception ex)
            {
                // Errors from deleting are only logged, so the original write exception is the one
                // that propagates.
                logger.Error("Failed to delete file after write error.", ex);
            }
        }

        private static void ExportToFileImpl(Guid folderId, string folderName, string fileNameWithPath, ISWLogger logger)
        {
            var exportFileContent = GetExportFileContent(folderId, folderName, logger);
            logger.InfoFormat(@"Writing to file: '{0}'.", fileNameWithPath);
            try
            {
                // False makes the writer truncate an existing file instead of adding to its end.
                var appendToFile = false;
                // The default UnicodeEncoding is UTF-16 little-endian, with a byte order mark
                // written at the start of the file.
                using (var streamWriter = new StreamWriter(fileNameWithPath, appendToFile, new UnicodeEncoding()))
                {
                    try
                    {
                        streamWriter.Write(exportFileContent);
                    }
                    catch (Exception)
                    {
                        // This handler is reached only by errors from Write; failures while
                        // opening the file go straight to the outer handler, which does not delete
                        // anything.
                        DeleteFile(fileNameWithPath, logger);
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(String.Format(@"Failed to write to file '{0}'.", fileNameWithPath), ex);
                throw;
            }
        }
    }
}
