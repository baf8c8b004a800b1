/*
 * Writes a new server certificate thumbprint to the Settings row for the general certificate key,
 * using a connection and command from the common Database helpers. On any failure it logs the
 * message and stack trace to the given logger and the event log, then throws an
 * ApplicationException that wraps the transformed exception.
 */
using System;
using System.Data;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.Tools.Database
{
    public static class DatabaseCertificateOperations
    {
        /// <summary>
        /// Runs on its own connection with no transaction, and the affected-row count is not
        /// checked, so a missing Settings row leaves the method returning normally with nothing
        /// written.
        /// </summary>
        public static void UpdateGeneralCertificateThumbprint(string thumbprint, ISWLogger logger)
        {
            logger.InfoFormat("Update General Certificate Thumbprint with {0}", thumbprint);

            try
            {
                using (IDbConnection connection = TelneLor.Server.Common.Database.CreateConnection())
                {
                    connection.Open();
                    using (IDbCommand command = TelneLor.Server.Common.Database.CreateCommand("UPDATE Settings SET Value=@Thumbprint WHERE Name = @Name",
                           connection))
                    {

                        // Both values are typed NVarChar parameters, so the thumbprint is never
                        // spliced into the SQL text.
                        command.Parameters.Add(TelneLor.Server.Common.Database.CreateParameter("@Thumbprint", SqlDbType.NVarChar, thumbprint));
                        command.Parameters.Add(TelneLor.Server.Common.Database.CreateParameter("@Name", SqlDbType.NVarChar, CommonConstants.General_CertificateThumbprint));

                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception exc)
            {
                var errorMessage = string.Format("Error updating settings in database.");
                var outputErrorMessage = string.Format(
                    "{0} Error: {1}, \r\nStackTrace: {2}",
                    errorMessage,
                    exc.Message,
                    exc.StackTrace);

                // The inner exception is appended through its string form, which includes its own
                // message and stack trace.
                if (exc.InnerException != null)
                {
                    outputErrorMessage = string.Concat(outputErrorMessage, " Inner Exception: ",
                                                       exc.InnerException);
                }

                logger.Error(outputErrorMessage);
                EventLogger.Instance.LogWarning(outputErrorMessage,EventLogger.EventId.InstallerGeneral);
                // The transformed exception becomes the inner exception, while the outer message
                // stays the short text without details, so callers must read InnerException for
                // the cause.
                exc = TelneLor.Server.Common.Database.TransformException(exc);

                throw new ApplicationException(errorMessage, exc);
            }
        }
    }
}
