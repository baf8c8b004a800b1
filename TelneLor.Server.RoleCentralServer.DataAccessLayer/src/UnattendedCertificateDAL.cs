/*
 * Stores certificate bytes with an integer type in the CentralServer_UnattendedCertificates table,
 * implementing IUnattendedCertificateDAL. Each method opens its own connection, builds
 * parameterised SQL around TableName, logs the query, parameters and row count at debug level and
 * runs it. Rows here have no deleted flag, so reads see every row and Delete removes it. On any
 * failure WrapException logs the error and throws an ApplicationException itself, so the code
 * after each catch block runs only on success.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;
using System;
using System.Data;
using System.Data.SqlClient;
using Csla.Data;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer
{
    /// <summary>
    /// Only the logger is kept in a field; no connection or reader outlives a call.
    /// </summary>
    public class UnattendedCertificateDAL : IUnattendedCertificateDAL
    {
        private const string TableName = "CentralServer_UnattendedCertificates";
        private readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Inserts a new certificate row; returns true when the insert reports exactly one row.
        /// </summary>
        public bool Create(Guid id, int certificateType, byte[] certificateBytes)
        {
            bool result = false;

            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText =
                        string.Format(@"INSERT INTO {0} (ID, CertificateType, CertificateBytes) 
                                                   VALUES (@ID, @CertificateType, @CertificateBytes)", TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));
                        cmd.Parameters.Add(Database.CreateParameter("CertificateType", SqlDbType.Int, 4, certificateType));
                        // The VarBinary size is the array length, so a 2048-byte certificate gives
                        // a parameter of size 2048; a null array throws NullReferenceException
                        // here, inside the try, and reaches the caller wrapped in an
                        // ApplicationException.
                        cmd.Parameters.Add(Database.CreateParameter("CertificateBytes", SqlDbType.VarBinary, certificateBytes.Length, certificateBytes));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        int rowsAffected = cmd.ExecuteNonQuery();

                        _log.DebugFormat("SQL result: {0}", rowsAffected);

                        result = rowsAffected == 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // WrapException throws, so after a failure the return below is never reached.
                WrapException(ex, String.Format("Error during UnattendedCertificateDAL.Create({0}): ", id));
            }

            return result;
        }

        /// <summary>
        /// Passes every row of the table to consumeAction, one call per row; an empty table means
        /// no calls.
        /// </summary>
        public void GetAll(Action<SafeDataReader> consumeAction)
        {
            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText = string.Format(@"SELECT * FROM [{0}]", TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    // The command has no parameters, so the reader is opened right away; both
                    // readers are disposed once the loop ends, so consumeAction must not keep the
                    // reader.
                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    using (var dr = cmd.ExecuteReader())
                    using (var reader = new SafeDataReader(dr))
                        while (dr.Read())
                        {
                            consumeAction(reader);
                        }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = "Error during UnattendedCertificateDAL.GetAll()";

                WrapException(ex, errorMsg);
            }
        }

        /// <summary>
        /// Calls consumeAction once for the row with this ID, or not at all when none exists.
        /// </summary>
        public void GetById(Guid id, Action<SafeDataReader> consumeAction)
        {
            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText = string.Format(@"SELECT * FROM [{0}] WHERE ID = @ID", TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        using (var dr = cmd.ExecuteReader())
                        using (var reader = new SafeDataReader(dr))
                            if (dr.Read())
                            {
                                consumeAction(reader);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = string.Format("Error during UnattendedCertificateDAL.GetByID({0})", id);

                WrapException(ex, errorMsg);
            }
        }

        /// <summary>
        /// Unlike GetAll, only the first row with this type is passed to consumeAction; further
        /// rows of the same type are not read.
        /// </summary>
        public void GetByType(int certificateType, Action<SafeDataReader> consumeAction)
        {
            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText = 
                        string.Format(@"SELECT * FROM [{0}] WHERE CertificateType = @CertificateType", 
                                      TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("CertificateType", SqlDbType.Int, 4, 
                                                                    certificateType));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        using (var dr = cmd.ExecuteReader())
                        using (var reader = new SafeDataReader(dr))
                            if (dr.Read())
                            {
                                consumeAction(reader);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = string.Format("Error during UnattendedCertificateDAL.GetByType({0})", 
                                              certificateType);

                WrapException(ex, errorMsg);
            }
        }

        /// <summary>
        /// Replaces both the type and the bytes of the row with this ID; returns false when no row
        /// has the ID.
        /// </summary>
        public bool Update(Guid id, int certificateType, byte[] certificateBytes)
        {
            int result = 0;

            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText =
                        string.Format(
                            @"UPDATE {0} SET CertificateType=@CertificateType, CertificateBytes=@CertificateBytes WHERE ID = @ID",
                            TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));
                        cmd.Parameters.Add(Database.CreateParameter("CertificateType", SqlDbType.Int, 4, certificateType));
                        // As in Create, the size follows certificateBytes.Length, and a null array
                        // fails before the command runs.
                        cmd.Parameters.Add(Database.CreateParameter("CertificateBytes", SqlDbType.VarBinary, certificateBytes.Length, certificateBytes));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        result = cmd.ExecuteNonQuery();

                        _log.DebugFormat("SQL result: {0}", result);
                    }
                }
            }
            catch (Exception ex)
            {
                WrapException(ex, String.Format("Error during UnattendedCertificateDAL.Update({0}): ", id));
            }

            return result == 1;
        }

        /// <summary>
        /// Removes the row; returns true only when exactly one row was deleted.
        /// </summary>
        public bool Delete(Guid id)
        {
            int result = 0;

            try
            {
                using (var cnn = Database.CreateConnection())
                {
                    cnn.Open();

                    string commandText = string.Format("DELETE FROM {0} WHERE ID = @ID", TableName);

                    _log.DebugFormat("SQL query: {0}", commandText);

                    using (var cmd = Database.CreateCommand(commandText, cnn))
                    {
                        cmd.Parameters.Add(Database.CreateParameter("ID", SqlDbType.UniqueIdentifier, id));

                        _log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(cmd.Parameters));

                        result = cmd.ExecuteNonQuery();

                        _log.DebugFormat("SQL result: {0}", result);
                    }
                }
            }
            catch(Exception ex)
            {
                WrapException(ex, String.Format("Error during UnattendedCertificateDAL.Delete({0}): ", id));
            }

            return result == 1;
        }

        #region Private Methods

        /// <summary>
        /// Captures and logs a system exception before transforming it to an ApplicationException and throwing it.
        /// </summary>
        /// <param name="exception">The system exception. Cannot be null.</param>
        /// <param name="messageFail">The error message to be attached to the exception. Cannot be null.</param>
        private void WrapException(Exception exception, string messageFail)
        {
            // For messageFail "Error during UnattendedCertificateDAL.GetAll()" and exception
            // message "Timeout", the log text is "Error during UnattendedCertificateDAL.GetAll()
            // Exception: Timeout"; an inner exception's message is appended after that.
            string msgError = string.Format("{0} Exception: {1}", messageFail, exception.Message);

            if (exception.InnerException != null)
            {
                msgError = msgError + string.Format(" Inner Exception: {0}", exception.InnerException.Message);
            }

            // Write the trace to the log pages
            _log.Error(msgError);

            // Persist to the event log as well
            EventLogger.Instance.LogWarning(msgError, EventLogger.EventId.CentralServer_DALError);

            // The exception returned by Database.TransformException becomes the inner exception,
            // and the thrown message is messageFail alone.
            exception = Database.TransformException(exception);
            // Thrown from here, so this method never returns normally and every catch block that
            // calls it ends with the exception propagating.
            throw new ApplicationException(messageFail, exception);
        }

        #endregion
    }
}
