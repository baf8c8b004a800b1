/*
 * Reads and writes rows of the CentralServer_LicensedSessions table and computes per-type counts
 * from it. Each public call opens its own connection through Database, builds parameterized SQL,
 * logs the query text at debug level, and disposes what it opened on exit. The fetch methods pass
 * each row to a callback supplied by the caller instead of building objects, so the reader is only
 * usable inside that callback. Each public method except CalcSummary catches failures, logs them
 * to both the logger and the event log, and rethrows them as ApplicationException with the
 * original as inner exception.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using TelneLor.Server.Common;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleCentralServer.DataAccessLayer.LicensedSession
{
    public class LicensedSessionDAL : ILicensedSessionDAL
    {
        /// <summary>
        /// Streams every matching row to addItemMethod, and Guid.Empty means no filter, so all
        /// sessions of all users are returned. The callback runs once per row while the reader sits
        /// on that row, and it must copy what it needs before returning.
        /// </summary>
        public void FetchForUser(Guid userId, Action<IDataReader> addItemMethod)
        {
            try
            {
                using (IDbConnection connection = Database.CreateConnection())
                {
                    connection.Open();
                    StringBuilder sbSQL = new StringBuilder("SELECT * FROM [CentralServer_LicensedSessions]");
                    // The WHERE clause and the parameter below are added under the same test, so a
                    // change to one must be made to the other or the placeholder and parameter
                    // fall out of step.
                    if (userId != Guid.Empty)
                    {
                        sbSQL.Append(" WHERE [UserId] = @UserId");
                    }

                    log.DebugFormat("SQL query: {0}", sbSQL);
                    using (IDbCommand command = Database.CreateCommand(sbSQL.ToString(), connection))
                    {
                        if (userId != Guid.Empty)
                        {
                            command.Parameters.Add(Database.CreateParameter("UserId", SqlDbType.UniqueIdentifier, userId));
                        }

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                addItemMethod.Invoke(reader);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures while opening or executing, and any exception thrown by the callback,
                // all land here and are rethrown with a fixed message and the original as inner
                // exception.
                string strErrMessage = "Error fetching active sessions list from the Central Server.";
                string strLog = string.Format("{0} Exception: {1}", strErrMessage, e.Message);
                if (e.InnerException != null)
                {
                    strLog += string.Format(" Inner Exception: {0}", e.InnerException.Message);
                }
                log.Error(strLog);
                EventLogger.Instance.LogWarning(strLog, EventLogger.EventId.RoleCentralServer);
                throw new ApplicationException(strErrMessage, e);
            }
        }

        /// <summary>
        /// Removes the session row whose Ticket matches. A missing row is not an error: it is
        /// logged as a warning and the method returns normally, just as it does after a successful
        /// delete.
        /// </summary>
        public void Delete(Guid ticket)
        {
            try
            {
                using (IDbConnection connection = Database.CreateConnection())
                {
                    connection.Open();

                    string sqlText = "DELETE FROM [CentralServer_LicensedSessions] WHERE Ticket = @Ticket";

                    log.DebugFormat("SQL query: {0}", sqlText);

                    using (IDbCommand command = Database.CreateCommand(sqlText, connection))
                    {
                        command.Parameters.Add(Database.CreateParameter("Ticket", SqlDbType.UniqueIdentifier, ticket));

                        log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        int rowsAffected = command.ExecuteNonQuery();

                        if (rowsAffected == 0)
                        {
                            string strMessage = string.Format("Terminating session with ID [{0}] failed - session does not exist.", ticket);
                            log.ErrorFormat(strMessage);
                            EventLogger.Instance.LogWarning(strMessage, EventLogger.EventId.RoleCentralServer);
                        }
                        else
                        {
                            string strMessage = string.Format("The session with ID [{0}] has been terminated.", ticket);
                            log.Info(strMessage);
                            EventLogger.Instance.LogInfo(strMessage, EventLogger.EventId.RoleCentralServer);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The message includes the ticket, so the event log entry names the session that
                // failed, and the rethrown exception carries the same text.
                string strErrMessage = string.Format("Error during deleting session with Ticket [{0}] from Central Server.", ticket);
                string strLog = string.Format("{0} Exception: {1}", strErrMessage, e.Message);
                if (e.InnerException != null)
                {
                    strLog += string.Format(" Inner Exception: {0}", e.InnerException.Message);   
                }
                log.Error(strLog);
                EventLogger.Instance.LogWarning(strLog, EventLogger.EventId.RoleCentralServer);
                throw new ApplicationException(strErrMessage, e);
            }
        }

        /// <summary>
        /// Overwrites every column except Ticket on the row whose Ticket matches. As in Delete,
        /// zero affected rows is logged as a warning and not thrown, and no row is created when
        /// none exists; Insert does that.
        /// </summary>
        public void Update(Guid ticket,
            int consoleType,
            Guid userId,
            string computerName,
            byte[] computerId,
            DateTime creationTime,
            DateTime lastRefresh)
        {
            try
            {
                using (IDbConnection connection = Database.CreateConnection())
                {
                    connection.Open();

                    string sqlText =
@"UPDATE [CentralServer_LicensedSessions] 
  SET [UserId] = @UserId, 
      [ComputerName] = @ComputerName, 
      [ComputerId] = @ComputerId, 
      [ConsoleType] = @ConsoleType, 
      [CreationTime] = @CreationTime, 
      [LastRefresh] = @LastRefresh 
  WHERE [Ticket] = @Ticket";
                    log.DebugFormat("SQL query: {0}", sqlText);
                    using (IDbCommand command = Database.CreateCommand(sqlText, connection))
                    {
                        command.Parameters.Add(Database.CreateParameter("Ticket", SqlDbType.UniqueIdentifier, ticket));
                        // ConsoleType is the only parameter given an explicit size (4 bytes, the
                        // size of an SQL int), and the others use the overload without a size.
                        command.Parameters.Add(Database.CreateParameter("ConsoleType", SqlDbType.Int, 4, consoleType));
                        command.Parameters.Add(Database.CreateParameter("UserId", SqlDbType.UniqueIdentifier, userId));
                        command.Parameters.Add(Database.CreateParameter("ComputerName", SqlDbType.NVarChar, computerName));
                        command.Parameters.Add(Database.CreateParameter("ComputerId", SqlDbType.VarBinary, computerId));
                        command.Parameters.Add(Database.CreateParameter("CreationTime", SqlDbType.DateTime, creationTime));
                        command.Parameters.Add(Database.CreateParameter("LastRefresh", SqlDbType.DateTime, lastRefresh));

                        log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        // ExecuteNonQuery returns how many rows the UPDATE touched, so 0 means no
                        // row had this ticket.
                        int rowsAffected = command.ExecuteNonQuery();

                        if (rowsAffected == 0)
                        {
                            string strMessage = string.Format("Refreshing session with ID [{0}] failed - session does not exist.", ticket);
                            log.ErrorFormat(strMessage);
                            EventLogger.Instance.LogWarning(strMessage, EventLogger.EventId.RoleCentralServer);
                        }
                        else
                        {
                            string strMessage = string.Format("The session with ID [{0}] has been refreshed.", ticket);
                            log.Info(strMessage);
                            EventLogger.Instance.LogInfo(strMessage, EventLogger.EventId.RoleCentralServer);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string strErrMessage = string.Format("Error during update session with Ticket [{0}] to Central Server.", ticket);
                string strLog = string.Format("{0} Exception: {1}", strErrMessage, e.Message);
                if (e.InnerException != null)
                {
                    strLog += string.Format(" Inner Exception: {0}", e.InnerException.Message);   
                }
                log.Error(strLog);
                EventLogger.Instance.LogWarning(strLog, EventLogger.EventId.RoleCentralServer);
                throw new ApplicationException(strErrMessage, e);
            }
        }


        /// <summary>
        /// Adds a new session row. Unlike Update and Delete, the affected-row count is not checked,
        /// and any database error surfaces as an exception from ExecuteNonQuery and goes through
        /// the catch below.
        /// </summary>
        public void Insert(Guid ticket,
            int consoleType,
            Guid userId,
            string computerName,
            byte[] computerId,
            DateTime creationTime,
            DateTime lastRefresh)
        {
            try
            {
                using (IDbConnection connection = Database.CreateConnection())
                {
                    connection.Open();

                    string sqlText = 
@"INSERT INTO [CentralServer_LicensedSessions] ([Ticket],
                                                [UserId],  
                                                [ComputerName], 
                                                [ComputerId], 
                                                [CreationTime], 
                                                [LastRefresh], 
                                                [ConsoleType])
                                        VALUES (@Ticket, 
                                                @UserId, 
                                                @ComputerName, 
                                                @ComputerId, 
                                                @CreationTime, 
                                                @LastRefresh, 
                                                @ConsoleType)";
                    log.DebugFormat("SQL query: {0}", sqlText);
                    using (IDbCommand command = Database.CreateCommand(sqlText, connection))
                    {
                        // The parameters are bound by name, so the order they are added in need
                        // not follow the column order of the INSERT list.
                        command.Parameters.Add(Database.CreateParameter("Ticket", SqlDbType.UniqueIdentifier, ticket));
                        command.Parameters.Add(Database.CreateParameter("ConsoleType", SqlDbType.Int, 4, consoleType));
                        command.Parameters.Add(Database.CreateParameter("UserId", SqlDbType.UniqueIdentifier, userId));
                        command.Parameters.Add(Database.CreateParameter("ComputerName", SqlDbType.NVarChar, computerName));
                        command.Parameters.Add(Database.CreateParameter("ComputerId", SqlDbType.VarBinary, computerId));
                        command.Parameters.Add(Database.CreateParameter("CreationTime", SqlDbType.DateTime, creationTime));
                        command.Parameters.Add(Database.CreateParameter("LastRefresh", SqlDbType.DateTime, lastRefresh));

                        log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        command.ExecuteNonQuery();

                        // Success is reported to both the logger and the event log, as in Update
                        // and Delete.
                        string strMessage = string.Format("The session with ID [{0}] has been created.", ticket);
                        log.Info(strMessage);
                        EventLogger.Instance.LogInfo(strMessage, EventLogger.EventId.RoleCentralServer);
                    }
                }
            }
            catch (Exception e)
            {
                string strErrMessage = string.Format("Error during insert session with Ticket [{0}] to Central Server.", ticket);
                string strLog = string.Format("{0} Exception: {1}", strErrMessage, e.Message);
                if (e.InnerException != null)
                {
                    strLog += string.Format(" Inner Exception: {0}", e.InnerException.Message);
                }
                log.Error(strLog);
                EventLogger.Instance.LogWarning(strLog, EventLogger.EventId.RoleCentralServer);
                throw new ApplicationException(strErrMessage, e);
            }
        }

        /// <summary>
        /// Loads one session, and only the first row read is passed to fillObjectFromReaderMethod.
        /// If no row has the ticket, the callback never runs and no error is raised, so the
        /// caller's target is left unchanged.
        /// </summary>
        public void FetchByTicket(Guid ticket, Action<IDataReader> fillObjectFromReaderMethod)
        {
            try
            {
                using (IDbConnection connection = Database.CreateConnection())
                {
                    connection.Open();

                    string sqlText = "SELECT * FROM [CentralServer_LicensedSessions] WHERE Ticket = @Ticket";

                    log.DebugFormat("SQL query: {0}", sqlText);

                    using (IDbCommand command = Database.CreateCommand(sqlText, connection))
                    {
                        command.Parameters.Add(Database.CreateParameter("Ticket", SqlDbType.UniqueIdentifier, ticket));

                        log.DebugFormat("SQL parameters: {0}", Database.FormatParameters(command.Parameters));

                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                fillObjectFromReaderMethod.Invoke(reader);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string strErrMessage = string.Format("Error gettting session with Ticket [{0}] from Central Server.", ticket);
                string strLog = string.Format("{0} Exception: {1}", strErrMessage, e.Message);
                if (e.InnerException != null)
                {
                    strLog += string.Format(" Inner Exception: {0}", e.InnerException.Message);
                }
                log.Error(strLog);
                EventLogger.Instance.LogWarning(strLog, EventLogger.EventId.RoleCentralServer);
                throw new ApplicationException(strErrMessage, e);
            }
        }

        /// <summary>
        /// Runs both summary queries on one connection and one command and returns a fresh result.
        /// The command starts with empty text because each Populate method sets its own text and
        /// parameters. There is no try/catch here, so database errors reach the caller without
        /// being logged or wrapped.
        /// </summary>
        public CalcSummaryResult CalcSummary(CalcSummaryInput input)
        {
            var result = new CalcSummaryResult();

            using (var connection = Database.CreateConnection())
            {
                connection.Open();
                using (var command = Database.CreateCommand(string.Empty, connection))
                {
                    // Each call clears the parameters and replaces the text, and it disposes its
                    // reader before returning, so the shared command is ready for the next query.
                    PopulateSessionsCountPerConsoleType(input.SessionsCountPerConsoleTypeFilter, result, command);
                    PopulateUsersCountPerLicenseTypee(input.UsersCountPerLicenseTypeFilter, result, command);
                }
            }

            return result;
        }

        /// <summary>
        /// Counts session rows per console type, limited to the requested types, and adds one entry
        /// to result for each type found.
        /// </summary>
        private void PopulateSessionsCountPerConsoleType(
            CalcSummaryInput.SessionsCountPerConsoleTypeCriteria criteria,
            CalcSummaryResult result,
            IDbCommand command)
        {
            // An empty filter becomes the single value int.MinValue, so the IN list below is never
            // empty, which SQL Server would reject as a syntax error. The query then matches only
            // rows with that ConsoleType value.
            var consoleTypes = criteria.ConsoleTypesOfInterest.DefaultIfEmpty(int.MinValue).ToList();
            // Builds one placeholder per value. For example, types {3, 7} give
            // "@ConsoleType0,@ConsoleType1", and the loop below binds ConsoleType0 = 3 and
            // ConsoleType1 = 7.
            var consoleTypeList = string.Join(",",
                consoleTypes.Select((item, index) => "@ConsoleType" + index));
            // Only the generated placeholder names are formatted into the SQL text, and the values
            // travel as parameters.
            command.CommandText = string.Format(
@"
                SELECT  
                    ConsoleType, 
                    COUNT(Ticket) AS NumConsoles
                FROM            CentralServer_LicensedSessions
                WHERE        (ConsoleType IN ({0}))
                GROUP BY ConsoleType", consoleTypeList);
            // The command is shared with the other summary query, so without clearing, parameters
            // from the previous query would stay attached.
            command.Parameters.Clear();
            for (int index = 0; index < consoleTypes.Count; index++)
            {
                command.Parameters.Add(Database.CreateParameter("ConsoleType" + index, SqlDbType.Int, 4, consoleTypes[index]));
            }

            log.DebugFormat("SQL query: {0}", command.CommandText);

            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // GROUP BY returns each ConsoleType once and the result is new, so Add never
                    // meets a duplicate key. The casts expect both columns to come back as int.
                    result.SessionsCountPerConsoleType.Add(
                        (int)reader["ConsoleType"],
                        (int)reader["NumConsoles"]);
                }
            }
        }

        /// <summary>
        /// Counts distinct users with at least one session, per license type, limited to the
        /// requested types.
        /// </summary>
        private void PopulateUsersCountPerLicenseTypee(
            CalcSummaryInput.UsersCountPerLicenseTypeCriteria criteria,
            CalcSummaryResult result,
            IDbCommand command)
        {
            // Uses the same empty-filter placeholder and @LicenseTypeN naming as the console
            // query.
            var licenseTypes = criteria.LicenseTypesOfInterest.DefaultIfEmpty(int.MinValue).ToList();
            var licenseTypeList = string.Join(",",
                licenseTypes.Select((item, index) => "@LicenseType" + index));
            // The inner SELECT DISTINCT collapses a user's sessions into one row, so a user with
            // three sessions counts once. Session users with no row in CentralServer_LicensedUsers
            // drop out of the inner join and are not counted.
            command.CommandText = string.Format(
@"
                SELECT        
                    lu.LicenseType, 
                    COUNT(lu.ID) AS NumUsers
                FROM         (SELECT DISTINCT UserId
                                FROM CentralServer_LicensedSessions) AS distinctLsUsers 
                    INNER JOIN CentralServer_LicensedUsers AS lu ON distinctLsUsers.UserId = lu.ID
                WHERE (lu.LicenseType IN ({0}))
                GROUP BY lu.LicenseType", licenseTypeList);
            // Removes the console-type parameters left from the previous query.
            command.Parameters.Clear();
            for (int index = 0; index < licenseTypes.Count; index++)
            {
                command.Parameters.Add(Database.CreateParameter("LicenseType" + index, SqlDbType.Int, 4, licenseTypes[index]));
            }

            log.DebugFormat("SQL query: {0}", command.CommandText);

            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // GROUP BY returns each license type once, so every Add uses a new key.
                    result.UsersCountPerLicenseType.Add(
                        (int)reader["LicenseType"],
                        (int)reader["NumUsers"]);
                }
            }
        }

        /// <summary>
        /// One logger per instance, shared by all methods for SQL debug text and for info and error
        /// lines.
        /// </summary>
        private readonly ISWLogger log = new SWLogger();
    }
}
