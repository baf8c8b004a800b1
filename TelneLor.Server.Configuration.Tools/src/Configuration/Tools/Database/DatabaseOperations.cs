/*
 * Creates, inspects and upgrades SQL Server Compact database files. CreateDatabase makes an empty
 * file through SqlCeEngine, runs the embedded creation script against it and stamps the
 * DatabaseInfo version row with the executing assembly's version. UpgradeDatabase first reads the
 * file's engine format straight from its header bytes and converts older files in place. It then
 * compares the stored version with the assembly version and, when the stored one is lower, reruns
 * the same creation script and restamps the row. Every database argument goes through
 * GetConnectionString, so callers may pass either a file path or a ready connection string.
 */
namespace TelneLor.Server.Configuration.Tools.Database
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlServerCe;
    using System.IO;
    using System.Reflection;

    using TelneLor.Server.Interfaces;

    public static class DatabaseOperations
    {
        /// <summary>
        /// Engine formats reported by GetSqlCeVersion. UpgradeDatabase compares these values with
        /// &lt;, so declaration order matters: v35 &lt; v40 &lt; vUnsupported. An unknown or
        /// unreadable file therefore ranks above v40 and is never converted.
        /// </summary>
        public enum SqlCeVersion 
        {
            v35,
            v40,
            vUnsupported
        }

        private static readonly Version Current_Database_Version = Assembly.GetExecutingAssembly().GetName().Version;
        /// <summary>
        /// Manifest resource holding the schema script. RunScript splits it on "GO", and it is used
        /// both for new databases and for structure upgrades.
        /// </summary>
        private const string CreateDatabase_ResourceName = "TelneLor.Server.Configuration.Tools.CreateDatabase.sqlce";
        /// <summary>
        /// Engine format that UpgradeDatabase converts older files to.
        /// </summary>
        private const SqlCeVersion Current_Database_Engine = SqlCeVersion.v40;

        /// <summary>
        /// The order of steps matters. The file must exist before RunScript opens a connection to
        /// it. SetDbVersion issues an UPDATE rather than an INSERT, so the DatabaseInfo row named
        /// DatabaseVersion has to exist once the script has run. Its bool result is not checked
        /// here.
        /// </summary>
        public static void CreateDatabase(string targetDb, ISWLogger logger)
        {
            logger.InfoFormat("Creating empty database - {0}", targetDb);
            try
            {
                string connectionString = GetConnectionString(targetDb);
                using (SqlCeEngine engine = new SqlCeEngine(connectionString))
                {
                    // SqlCeEngine.CreateDatabase throws when the file already exists; that
                    // exception lands in the catch below and is rethrown.
                    engine.CreateDatabase();
                }
                RunScript(targetDb, CreateDatabase_ResourceName, logger);
                SetDbVersion(targetDb, Current_Database_Version, logger);
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the stack trace, so the log keeps full detail even though
                // the caller also receives the exception.
                logger.ErrorFormat("CreateDatabase failed with exception \"{0}\"", ex.ToString());
                // Rethrow the exception, so that caller will know what happened.
                throw;
            }
 
        }

        private static Version GetDbVersion(string targetDb, ISWLogger logger)
        {
            logger.Info("Getting DB version.");
            string version = string.Empty;

            string connectionString = GetConnectionString(targetDb);

            using (SqlCeConnection conn = new SqlCeConnection(connectionString))
            {
                conn.Open();
                using (SqlCeCommand cmd = new SqlCeCommand("SELECT Value FROM DatabaseInfo WHERE Name=N'DatabaseVersion'", conn))
                {
                    using (SqlCeDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first matching row is read; any further rows with the same name
                        // are ignored.
                        if (reader.Read())
                        {
                            version = reader.GetString(0);
                        }
                    }
                }
            }
            return new Version(version);
        }

        /// <summary>
        /// Writes the version string into the existing row with a parameterised UPDATE. It returns
        /// true only when exactly one row changed, so both a missing row and duplicate rows give
        /// false.
        /// </summary>
        private static bool SetDbVersion(string targetDb, Version databaseVersion, ISWLogger logger)
        {
            logger.InfoFormat("Setting DB version to {0}", databaseVersion);
            bool ret = false;

            string connectionString = GetConnectionString(targetDb);
            using (SqlCeConnection conn = new SqlCeConnection(connectionString))
            {
                conn.Open();
                using (SqlCeCommand cmd = new SqlCeCommand("UPDATE DatabaseInfo SET Value=@dbversion WHERE Name=N'DatabaseVersion'", conn))
                {
                    cmd.Parameters.Add(new SqlCeParameter("dbversion", System.Data.SqlDbType.NVarChar, 128)).Value = databaseVersion.ToString();

                    //there should be exactrly 1 row affected by updating Database version in Info
                    ret = cmd.ExecuteNonQuery() == 1;
                }
            }
            return ret;
        }

        /// <summary>
        /// Reapplies the same script that builds a new database. Each command in it can carry an IF
        /// ZERO or IF NOT ZERO guard, checked by IfConditionTrue, and any command that throws is
        /// logged and skipped by RunScript. Failing statements therefore do not change the value
        /// returned here.
        /// </summary>
        private static bool UpgradeDbStructure(string targetDb, ISWLogger logger)
        {
            logger.Info("Upgrading database structure.");
            bool ret = false;

            RunScript(targetDb, CreateDatabase_ResourceName, logger);

            ret = true;

            if (ret)
            {
                logger.Info("Successfully upgraded database structure.");
            }
            else
            {
                logger.Error("Failed to upgrade database structure.");
            }
            return ret;
        }

        public static void UpgradeDatabase(string targetDb, ISWLogger logger)
        {
            logger.InfoFormat("Upgrading database - {0}", targetDb);
            try
            {
                // Engine conversion happens before the version query so that GetDbVersion runs
                // against a file in the current format.
                SqlCeVersion currentSqlCeVersion = GetSqlCeVersion(targetDb, logger);
                // Only v35 is below v40, so only 3.5 files are converted; v40 and vUnsupported
                // files go straight on to the version check unchanged.
                if (currentSqlCeVersion < Current_Database_Engine)
                {
                    // Upgrade Database Engine
                    logger.InfoFormat("Database SQL CE version is {0}, upgrading to {1}", currentSqlCeVersion, Current_Database_Engine);
                    // ConvertDatabaseToCurrentEngine logs its own exceptions without rethrowing
                    // them, so this method continues to the version check even if conversion
                    // fails.
                    ConvertDatabaseToCurrentEngine(targetDb, logger);
                }

                // Database structure may need to be upgraded
                Version dbVersion = GetDbVersion(targetDb, logger);
                if (dbVersion < Current_Database_Version)
                {
                    logger.InfoFormat("Database version is {0}, upgrading to {1}.", dbVersion, Current_Database_Version);
                    if (UpgradeDbStructure(targetDb, logger))
                    {
                        SetDbVersion(targetDb, Current_Database_Version, logger);
                    }
                }
                else
                {
                    logger.InfoFormat("Database version is {0}, it doesn't require upgrade.", dbVersion);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("UpgradeDatabase failed with exception \"{0}\"", ex.ToString());
                // Rethrow the exception, so that caller will know what happened.
                throw;
            }
        }

        /// <summary>
        /// Reads the four-byte little-endian integer at offset 0x10 of the raw file and maps it to
        /// SqlCeVersion by exact match against the two known values. Any other value, a missing
        /// file or an I/O error yields vUnsupported; the error is logged rather than thrown.
        /// </summary>
        public static SqlCeVersion GetSqlCeVersion(string targetDb, ISWLogger logger)
        {
            const int SqlCeVersion35 = 3505053;
            const int SqlCeVersion40 = 4000000;

            int dwVersion = 0;
            SqlCeVersion ret = SqlCeVersion.vUnsupported;

            FileStream fs = null;
            try
            {
                fs = new FileStream(targetDb, FileMode.Open);
                fs.Seek(0x10, SeekOrigin.Begin);

                using (BinaryReader br = new BinaryReader(fs))
                {
                    // After this point the finally block disposes fs only when the BinaryReader
                    // was never created, for example when the Seek throws.
                    fs = null; // Stream is owned by BinaryReader and it will dispose of it.
                    // A file shorter than 20 bytes makes ReadInt32 throw EndOfStreamException,
                    // which the catch turns into vUnsupported.
                    dwVersion = br.ReadInt32();
                }

                switch (dwVersion)
                {
                    case SqlCeVersion35:
                        ret = SqlCeVersion.v35;
                        break;
                    case SqlCeVersion40:
                        ret = SqlCeVersion.v40;
                        break;
                    default:
                        ret = SqlCeVersion.vUnsupported;
                        break;
                }

                // The {1:x} format logs the raw header value in hexadecimal.
                logger.InfoFormat("Database [{0}] has numeric version 0x{1:x}, returning SQL CE version {2}", targetDb, dwVersion, ret);
                return ret;
            }
            catch (Exception e)
            {
                logger.ErrorFormat("Exception occurred attempting to get database engine version for [{0}]. {1}", targetDb, e.ToString());
                return SqlCeVersion.vUnsupported;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        /// <summary>
        /// SqlCeEngine.Upgrade rewrites the file in place in the engine format of the loaded
        /// provider. Exceptions are logged here and not passed on.
        /// </summary>
        private static void ConvertDatabaseToCurrentEngine(string targetDb, ISWLogger logger)
        {
            try
            {
                string connectionString = GetConnectionString(targetDb);
                using (SqlCeEngine engine = new SqlCeEngine(connectionString))
                {
                    engine.Upgrade();
                }
                logger.InfoFormat("Database {0} converted to current SQL CE version {1}", targetDb, Current_Database_Engine);
            }
            catch(Exception e)
            {
                logger.ErrorFormat("Exception occurred attempting to convert database [{0}] to current version of SQL-CE. {1}", targetDb, e.ToString());
            }
        }

        /// <summary>
        /// Loads the named embedded script, splits it into chunks on "GO" and runs each chunk over
        /// one shared open connection. A chunk that starts with a guard, "-- IF ZERO" or "-- IF NOT
        /// ZERO", followed by a scalar query ending in ";" runs only when that query's integer
        /// result satisfies the guard. Exceptions are caught per chunk and logged, so later chunks
        /// still run.
        /// </summary>
        public static void RunScript(string targetDb, string embeddedResourceName, ISWLogger logger)
        {
            // Get the embedded resource script file
            var scriptFile = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(embeddedResourceName));
            string script = scriptFile.ReadToEnd();
            // The split is an ordinal, case-sensitive match on "GO". Empty pieces are dropped
            // here, and whitespace-only pieces are skipped inside the loop.
            string[] commands = script.Split(new string[] { "GO" }, StringSplitOptions.RemoveEmptyEntries);

            string connectionString = GetConnectionString(targetDb);

            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                foreach (var scriptCommand in commands)
                {
                    try
                    {
                        if (string.IsNullOrWhiteSpace(scriptCommand)) continue;

                        logger.InfoFormat("Parsing and Executing script: {0}", scriptCommand);
                        string commandString = scriptCommand.Trim();

                        // The IF ZERO check runs first and strips its guard from commandString.
                        // The IF NOT ZERO check then looks at what remains, so a chunk can carry
                        // both guards one after the other.
                        if (!IfConditionTrue(connection, "-- IF ZERO", value => value == 0, ref commandString))
                        {
                            logger.Info("Skipping execution since condition was not true");
                            continue;
                        }

                        if (!IfConditionTrue(connection, "-- IF NOT ZERO", value => value != 0, ref commandString))
                        {
                            logger.Info("Skipping execution since condition was not true");
                            continue;
                        }

                        using (var command = new SqlCeCommand(commandString, connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Exception occured during executing DB script.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Treats the text up to and including the first ";" as the guard. If keyWord occurs in
        /// commandString, it removes that guard text from commandString, keeps the guard text after
        /// the keyword as SQL, runs it with ExecuteScalar and applies condition to the result. When
        /// the keyword is absent, it returns true and leaves commandString unchanged. The keyword's
        /// index is taken in the whole command but used to cut the guard text, so the keyword is
        /// expected at the very start of the chunk.
        /// </summary>
        private static bool IfConditionTrue(SqlCeConnection connection, string keyWord, Func<int, bool> condition, ref string commandString)
        {
            string pattern = commandString.Substring(0, commandString.IndexOf(";", StringComparison.InvariantCultureIgnoreCase) + 1);

            int indexOfKeyWord = commandString.IndexOf(keyWord, StringComparison.InvariantCultureIgnoreCase);
            if (indexOfKeyWord != -1)
            {
                // Example: "-- IF ZERO SELECT COUNT(*) FROM T;\nCREATE TABLE T (...)" becomes
                // "CREATE TABLE T (...)". The pattern then becomes "SELECT COUNT(*) FROM T;". The
                // CREATE runs only if that count is 0.
                commandString = commandString.Replace(pattern, string.Empty).Trim();

                pattern = pattern.Substring(indexOfKeyWord + keyWord.Length).Trim();

                if (condition != null)
                {
                    using (var command = new SqlCeCommand(pattern, connection))
                    {
                        // The cast unboxes the scalar, so the guard query must return an Int32.
                        // Any other type throws here, and RunScript's catch logs it and skips the
                        // chunk.
                        return condition((int)command.ExecuteScalar());
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A string starting with "DataSource=" or "Data Source=" (case-insensitive) is returned
        /// unchanged. Anything else is treated as a file path and wrapped: C:\db\cfg.sdf becomes
        /// DataSource="C:\db\cfg.sdf".
        /// </summary>
        public static string GetConnectionString(string targetDb)
        {
            string connectionString = !string.IsNullOrEmpty(targetDb) && 
                (targetDb.StartsWith("DataSource=", StringComparison.InvariantCultureIgnoreCase) || 
                targetDb.StartsWith("Data Source=", StringComparison.InvariantCultureIgnoreCase)) ?
                targetDb : string.Format("DataSource=\"{0}\"", targetDb);

            return connectionString;
        }
    }
}
