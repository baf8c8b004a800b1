using System;
using System.Configuration;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Reflection;
using System.Text;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common
{
    /// <summary>
    /// A convenience class for working with the TelneLor SQL database.
    /// </summary>
    public static class Database
    {

        /// <summary>
        /// Reference-counted scope that shares one open connection per thread; nested scopes on the
        /// same thread reuse it, and only the outermost Dispose closes it.
        /// </summary>
        internal class SharedContextObject : IDisposable
        {
            /// <summary>
            /// ThreadStatic keeps the count and connection separate per thread; the initialisers
            /// run only on the first thread, and on other threads the fields start at their
            /// defaults, which are also 0 and null.
            /// </summary>
            [ThreadStatic]
            private static int refCount = 0;

            [ThreadStatic]
            private static ConnectionProxy connection = null;

            public SharedContextObject()
            {
                log.Debug("Calling new SharedContextObject");
                // Only the first scope on a thread opens a connection; inner scopes only raise the
                // count.
                if (refCount == 0)
                {
                    log.Debug("Creating new SharedContextObject");
                    connection = new ConnectionProxy();
                }
                refCount++;
            }

            public void Dispose()
            {
                log.Debug("Calling Dispose on SharedContextObject");
                // Disposing more scopes than were created leaves the count negative, and no later
                // scope on that thread opens a connection again.
                refCount--;
                if (refCount == 0)
                {
                    log.Debug("Calling RealDispose on SharedContextObject");
                    // The proxy's own Dispose does nothing, so this is the only place the real
                    // connection is closed.
                    connection.RealDispose();
                    connection = null;
                }
            }

            internal static IDbConnection Connection
            {
                get { return connection; }
            }


            /// <summary>
            /// Wraps the shared connection so callers that dispose, close or open it as if it were
            /// their own cannot close it under the other users of the scope.
            /// </summary>
            private class ConnectionProxy : IDbConnection
            {
                IDbConnection realConnection;

                public ConnectionProxy()
                {
                    // Called while connection is still null, so CreateConnection builds a new
                    // SqlCeConnection here instead of returning the proxy itself.
                    realConnection = TelneLor.Server.Common.Database.CreateConnection();
                    realConnection.Open();
                }

                /// <summary>
                /// Left empty on purpose: a using block around a connection from CreateConnection
                /// must not close the shared one.
                /// </summary>
                public void Dispose()
                {
                }

                public void RealDispose()
                {
                    this.realConnection.Dispose();
                    this.realConnection = null;
                }

                public IDbTransaction BeginTransaction()
                {
                    CheckState();
                    return realConnection.BeginTransaction();
                }

                public IDbTransaction BeginTransaction(IsolationLevel il)
                {
                    CheckState();
                    return realConnection.BeginTransaction(il);
                }

                public void Close()
                {
                }

                public void ChangeDatabase(string databaseName)
                {
                    realConnection.ChangeDatabase(databaseName);
                }

                public IDbCommand CreateCommand()
                {
                    CheckState();
                    return realConnection.CreateCommand();
                }

                public void Open()
                {
                }

                public string ConnectionString
                {
                    get
                    {
                        return realConnection.ConnectionString;
                    }
                    set
                    {
                        realConnection.ConnectionString = value;
                    }
                }

                /// <summary>
                /// Reopens the real connection if it is no longer open, so work that follows still
                /// runs on the shared connection.
                /// </summary>
                void CheckState()
                {
                    if (realConnection.State != ConnectionState.Open)
                    {
                        TelneLor.Server.Common.Database.log.WarnFormat("Some problem with shared connection. Current state is {0} and will be switched to Open.", realConnection.State);
                        realConnection.Open();
                    }
                }

                public int ConnectionTimeout
                {
                    get { return realConnection.ConnectionTimeout; }
                }

                public string Database
                {
                    get { return realConnection.Database; }
                }

                public ConnectionState State
                {
                    get { return realConnection.State; }
                }
            }
        }


        public static readonly string DBFILENAME = "TelneLorDB.sdf";
        private static readonly ISWLogger log = new SWLogger();

        public static void InitializeAssembly()
        {
            // By creating the connection a call to InitializeNativeAssembly() will be invoked 
            // which will copy the native DLL to the process directory. Because the call was initiated
            // within this function, Database.dll should be able to find the native DLL.
            // If its not created and the Database Class is the first Class called within TelneLor.Server.Storage.Dll AND
            // this process isn't run under Administrator then the getsdefaultxxx() call
            // will fail due to lack of write permissions in that folder.
            try
            {
                // Creating and disposing a connection is enough to load the native engine; a
                // failure is only logged, and it surfaces again on the first real use.
                using (new SqlCeConnection())
                {
                }
            }
            catch (Exception ex)
            {
                log.DebugFormat("TelneLor.Server.Common.Database.InitializeAssembly - Unable to create SqlCeConnection. [{0}]", ex.Message);
            }
        }

        /// <summary>
        /// Recovers every row it can and then runs a fresh verify; a repair that does not throw
        /// still returns false when the file stays invalid.
        /// </summary>
        private static bool RepairDatabase()
        {
            try
            {
                using (var sqlCeEng = new SqlCeEngine(ConnectionString))
                {
                    sqlCeEng.Repair(null, RepairOption.RecoverAllPossibleRows);
                    return sqlCeEng.Verify();
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("TelneLor.Server.Common.Database.RepairDatabase - Unable to repair database file [{0}]. {1}, stack trace: {2}", DBFQFilePath, ex.Message, ex.StackTrace);
                return false;
            }
        }

        private static string DBFQFilePath
        {
            get
            {
                // Get the full path to the SDF Database file by returning the path of the executing assembly and appending the file name.
                string execDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The file must sit next to this assembly, not in the working directory, because a
                // service may start in another folder.
                execDir += Path.DirectorySeparatorChar + DBFILENAME;
                return execDir;
            }
        }

        internal static string ConnectionString
        {
            get
            {

                // Throws NullReferenceException when the config has no "TelneLorDB" entry.
                // InitDatabase checks the file at DBFQFilePath, so this entry has to name the same
                // file.
                string cnStr = ConfigurationManager.ConnectionStrings["TelneLorDB"].ConnectionString;
                return cnStr;
            }
        }

      

        /// <summary>
        /// Returns a new scope on every read; use it in a using block so the reference count drops
        /// again.
        /// </summary>
        public static IDisposable UseSharedDBConnection
        {
            get
            {
                return new SharedContextObject();
            }
        }

        /// <summary>
        /// Creates a connection to the SQL database using the connection string listed
        /// inside config files.
        /// </summary>
        /// <returns>An IDbConnection which is an open connection to the database that
        /// should be closed (or disposed) as soon as possible.</returns>
        public static IDbConnection CreateConnection()
        {
            // If sharedDBConnection is already opened, then just return it.
            if (SharedContextObject.Connection != null)
            {
                log.Debug("For Database.CreateConnection() returning shareDBconnection");
                return SharedContextObject.Connection;
            }

            // Outside a scope, the connection comes back unopened, despite what the summary says,
            // and the caller must open and dispose it.
            return new SqlCeConnection(ConnectionString);
        }


        /// <summary>
        /// Creates a connection to the SQL database using the supplied connection string.
        /// </summary>
        /// <param name="connectionString">SQL connection string used to create a connection.</param>
        /// <returns>An IDbConnection which is an open connection to the database that
        /// should be closed (or disposed) as soon as possible.</returns>
        public static IDbConnection CreateConnection(string connectionString)
        {
            return new SqlCeConnection(connectionString);
        }

        /// <summary>
        /// Creates an IDbCommand which queries the SQL database.
        /// </summary>
        /// <param name="commandText">SQL command to be executed.</param>
        /// <param name="connection">The open SQL database connection to use for the query.</param>
        /// <returns>The SQL query command (IDbCommand).</returns>
        public static IDbCommand CreateCommand(string commandText, IDbConnection connection)
        {
            IDbCommand cmd = connection.CreateCommand();
            cmd.CommandText = commandText;
            return cmd;
        }

        /// <summary>
        /// Creates an IDbCommand which queries the SQL database.
        /// </summary>
        /// <param name="commandText">SQL command to be executed.</param>
        /// <param name="sqlCeConnection">The open SQL database connection to use for the query.</param>
        /// <param name="transaction">The database transaction to use for the query.</param>
        /// <returns>The SQL query command (IDbCommand).</returns>
        public static IDbCommand CreateCommand(string commandText, IDbConnection sqlCeConnection, IDbTransaction transaction = null)
        {
            IDbCommand cmd = sqlCeConnection.CreateCommand();
            cmd.CommandText = commandText;
            cmd.Transaction = transaction;
            return cmd;
        }

        /// <summary>
        /// Creates a SQL parameter object with supplied name and type. The parameter object is used as a parameter to a 
        /// SQL query. If there's a need to specify value as well as name and type of 
        /// the parameter one should use a version of the method which allows defining value of the parameter.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="dataType">Type of the parameter.</param>
        /// <returns>An IDbDataParameter that describes a SQL parameter object.</returns>
        public static IDbDataParameter CreateParameter(string name, SqlDbType dataType)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Parameter 'name' has to be specified!");

            return new SqlCeParameter(name, dataType);
        }

        /// <summary>
        /// Creates a SQL parameter object with supplied name, type and value. Even if a value is null a parameter with a null
        /// value is created in order to ensure parameters match query variables. If one wants
        /// to create typed parameter without specifying concrete value the other version of 
        /// the method should be used.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="dataType">Type of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <returns>An IDbDataParameter that describes a SQL parameter object.</returns>
        public static IDbDataParameter CreateParameter<T>(string name, SqlDbType dataType, T value)
        {
            IDbDataParameter param = CreateParameter(name, dataType);
            // Null becomes DBNull, because a parameter whose Value is null is treated as not
            // supplied rather than as SQL NULL.
            param.Value = (value == null) ? DBNull.Value : (object)value;
            return param;
        }

        /// <summary>
        /// Creates a SQL parameter object with supplied name, type and size. The parameter object is used as a parameter to a 
        /// SQL query. If there's a need to specify value as well as name, type 
        /// and size of the parameter one should use a version of the method 
        /// which allows defining value of the parameter.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="dataType">Type of the parameter.</param>
        /// <param name="size">Size of the parameter.</param>
        /// <returns>An IDbDataParameter that describes a SQL parameter object.</returns>
        public static IDbDataParameter CreateParameter(string name, SqlDbType dataType, int size)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentException("Parameter 'name' has to be specified!");

            return new SqlCeParameter(name, dataType, size);
        }

        /// <summary>
        /// Unlike CreateParameter, this one does not check the name and does not map null to
        /// DBNull.
        /// </summary>
        public static IDbDataParameter CreateParameterWithValue<T>(string name, SqlDbType dataType, T value)
        {
            return new SqlCeParameter(name, dataType) { Value = value };
        }
        /// <summary>
        /// Creates a SQL parameter object with supplied name, type, size and value. Even if a value is null a parameter with a null
        /// value is created in order to ensure parameters match query variables. If one wants
        /// to create typed parameter without specifying concrete value the 
        /// other version of the method should be used.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="dataType">Type of the parameter.</param>
        /// <param name="size">Size of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <returns>An IDbDataParameter that describes a SQL parameter object.</returns>
        public static IDbDataParameter CreateParameter<T>(string name, SqlDbType dataType, int size, T value)
        {
            IDbDataParameter param = CreateParameter(name, dataType, size);
            param.Value = (value == null) ? DBNull.Value : (object)value;
            return param;
        }

        /// <summary>
        /// Utility method which transforms database exceptions into generic CLR exceptions.
        /// Such a transformation is needed because all higher layers only know how to handle
        /// generic CLR exceptions so without this transformation process would not be able
        /// to handle database exceptions properly.
        /// </summary>
        /// <param name="e">Database exception that needs to be transformed.</param>
        /// <returns>Transformed database exception.</returns>
        public static Exception TransformException(Exception e)
        {
            // Catch the exceptions which are exposed outside the DAL in order to throw a
            // clr exception, not a subclass.
            if (e is SqlCeException || e is System.Data.Common.DbException)
            {
                // Only the message is kept; the stack trace, the inner exception and the SQL error
                // codes are lost.
                return new Exception(e.Message);
            }
            else
                return e;
        }

        /// <summary>
        /// Utility method which formats a collection of SQL parameters into a string
        /// of a format "paramName: paramValue,paramName: paramValue,..." This string
        /// is usually used in the logging activities.
        /// </summary>
        /// <param name="parameters">Collection of parameters that should be formatted.</param>
        /// <returns>Formatted list of parameters in a string.</returns>
        public static string FormatParameters(IDataParameterCollection parameters)
        {
            string result = string.Empty;
            StringBuilder paramsInfo = new StringBuilder();
            bool firstItem = true;

            foreach (IDbDataParameter param in parameters)
            {
                if (!firstItem)
                {
                    paramsInfo.Append(", ");
                }
                paramsInfo.Append(param.ParameterName);
                paramsInfo.Append(": ");
                // A null Value prints as NULL, while DBNull prints as an empty string. Values are
                // logged as they are, so sensitive parameters show up in logs.
                paramsInfo.Append(param.Value == null ? "NULL" : param.Value.ToString());

                firstItem = false;
            }

            result = paramsInfo.ToString();
            return string.IsNullOrEmpty(result) ? "No parameters" : result;
        }

        /// <summary>
        /// Initializes the database.
        /// This method should be called by a service if the transfers.sdf file
        /// exists (is a check which calling methods should make).
        /// </summary>
        public static void InitDatabase()
        {
            String FQFilePath = DBFQFilePath;


            // ReSharper disable AssignNullToNotNullAttribute
            if (File.Exists(FQFilePath))
            // ReSharper restore AssignNullToNotNullAttribute
            {
                log.DebugFormat("ExecutiveSubSystems.InitDatabase - Found database file [{0}], will attempt to open...",
                                FQFilePath);


                // Repair runs only after a failed verify, and it runs on the same file that
                // ConnectionString names.
                bool verified = false;
                using (var sqlCeEngine = new SqlCeEngine(ConnectionString))
                {
                    verified = sqlCeEngine.Verify();
                }

                if (!verified)
                {
                    log.Warn("Database integrity in question.  Attempting to repair the database.");

                    // Db failed check.  Attempt to repair it.
                    if (!RepairDatabase())
                    {
                        var errMsg = string.Format("Could not open database file [{0}] because it is corrupt and repair attempt failed.", FQFilePath);
                        log.WarnFormat("ExecutiveSubSystems.InitDatabase - {0}", errMsg);
                        // This is thrown only when verify fails and then repair fails as well; in
                        // every other case startup carries on.
                        throw new Exception(errMsg);
                    }

                    log.Info("Database successfully repaired.");
                }
            }
            else
            {
                try
                {
                    log.WarnFormat("ExecutiveSubSystems.InitDatabase - Database file [{0}], was not found",
                                   FQFilePath);
                    String installHelperPath = Path.Combine(
                        AppDomain.CurrentDomain.BaseDirectory, 
                        "TelneLor.Server.InstallHelper.exe");
                    // The path is quoted so folders with spaces reach the helper as one argument.
                    var process = System.Diagnostics.Process.Start(installHelperPath,
                                                                   "setupdb \"" + FQFilePath + "\"");
                    
                    // After the one-minute wait, execution carries on even if the helper is still
                    // running or failed, so the database may still not exist after this returns.
                    if (!process.WaitForExit(60*1000))
                    {
                        log.Warn(
                            "The InstallHelper, which was requested to create the database, did not end after waiting 1 minute.  Check the InstallHelper log file.");
                    }
                }
                catch (Exception ex)
                {
                    var errMsg = string.Format("Could not create missing database [{0}] due to a runtime error - {1}, stack trace: {2}", FQFilePath, ex.Message, ex.StackTrace);
                    log.Error(errMsg);
                    throw;
                }
            }
        }
    }
}
