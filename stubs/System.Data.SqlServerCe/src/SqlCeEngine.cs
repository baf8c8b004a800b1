// Stand-in for SQL Server Compact's SqlCeEngine: written from this product's callers; not the library's code.
// The file-level jobs done on the SQLite file: create it, check it (integrity_check), recover its
// rows into a fresh file, and rewrite it in the current engine's format (VACUUM).
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// How Repair treats damaged data.
    /// </summary>
    public enum RepairOption
    {
        /// <summary>Keeps every row that can still be read; unreadable rows are lost.</summary>
        RecoverAllPossibleRows
    }

    public sealed class SqlCeEngine : IDisposable
    {
        public SqlCeEngine()
        {
            SqlCeFunctions.Register();
        }

        public SqlCeEngine(string connectionString)
            : this()
        {
            LocalConnectionString = connectionString;
        }

        public string LocalConnectionString { get; set; }

        /// <summary>
        /// Creates the empty database file; an existing file is an error.
        /// </summary>
        public void CreateDatabase()
        {
            var options = SqlCeConnectionOptions.Parse(LocalConnectionString);
            string path = RequirePath(options);
            if (File.Exists(path))
            {
                throw new SqlCeException(string.Format("The database file already exists. [ Data Source = {0} ]", path));
            }
            try
            {
                using (var connection = new SqliteConnection(options.ToSqliteConnectionString()))
                {
                    connection.Open();
                    // Writing the header makes the new file a complete, readable database.
                    Execute(connection, "PRAGMA user_version = 0");
                    Execute(connection, "VACUUM");
                }
            }
            catch (Exception ex)
            {
                throw SqlCeException.From(ex);
            }
        }

        /// <summary>
        /// True when SQLite's integrity check finds nothing wrong; false when the file is damaged
        /// or is no database.
        /// </summary>
        public bool Verify()
        {
            string path = RequireExistingFile(SqlCeConnectionOptions.Parse(LocalConnectionString));
            try
            {
                using (var connection = OpenFile(path))
                using (var command = new SqliteCommand("PRAGMA integrity_check", connection))
                using (var reader = command.ExecuteReader())
                {
                    return reader.Read() && string.Equals(reader.GetString(0), "ok", StringComparison.OrdinalIgnoreCase) && !reader.Read();
                }
            }
            catch (SqliteException)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the schema and every readable row into a new file, which then replaces the
        /// damaged one. connectionString names the file to repair; null means this engine's.
        /// </summary>
        public void Repair(string connectionString, RepairOption options)
        {
            string path = RequireExistingFile(SqlCeConnectionOptions.Parse(connectionString ?? LocalConnectionString));
            string repaired = path + ".repair";
            if (File.Exists(repaired))
            {
                File.Delete(repaired);
            }
            try
            {
                var schema = new List<KeyValuePair<string, string>>();
                using (var source = OpenFile(path))
                using (var command = new SqliteCommand("SELECT type, name, sql FROM sqlite_master WHERE sql IS NOT NULL AND name NOT LIKE 'sqlite\\_%' ESCAPE '\\' ORDER BY CASE type WHEN 'table' THEN 0 ELSE 1 END", source))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        schema.Add(new KeyValuePair<string, string>(reader.GetString(0) == "table" ? reader.GetString(1) : null, reader.GetString(2)));
                    }
                }

                using (var target = new SqliteConnection("Data Source=" + repaired + ";Version=3;Pooling=False"))
                {
                    target.Open();
                    foreach (var entry in schema)
                    {
                        if (entry.Key != null)
                        {
                            Execute(target, entry.Value);
                        }
                    }
                    Execute(target, "ATTACH DATABASE '" + path.Replace("'", "''") + "' AS damaged");
                    foreach (var entry in schema)
                    {
                        if (entry.Key != null)
                        {
                            CopyRows(target, entry.Key);
                        }
                    }
                    if (TableExists(target, "damaged", "sqlite_sequence"))
                    {
                        Execute(target, "DELETE FROM main.sqlite_sequence");
                        Execute(target, "INSERT INTO main.sqlite_sequence (name, seq) SELECT name, seq FROM damaged.sqlite_sequence");
                    }
                    Execute(target, "DETACH DATABASE damaged");
                    foreach (var entry in schema)
                    {
                        if (entry.Key == null)
                        {
                            Execute(target, entry.Value);
                        }
                    }
                }
                File.Copy(repaired, path, true);
            }
            catch (Exception ex)
            {
                throw SqlCeException.From(ex);
            }
            finally
            {
                if (File.Exists(repaired))
                {
                    File.Delete(repaired);
                }
            }
        }

        /// <summary>
        /// Rewrites the file in the format of the engine in use; a file this engine cannot read
        /// is an error.
        /// </summary>
        public void Upgrade()
        {
            string path = RequireExistingFile(SqlCeConnectionOptions.Parse(LocalConnectionString));
            try
            {
                using (var connection = OpenFile(path))
                {
                    Execute(connection, "VACUUM");
                }
            }
            catch (Exception ex)
            {
                throw SqlCeException.From(ex);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// All rows at once; if the damage stops that, row by row until the first row that
        /// cannot be read.
        /// </summary>
        private static void CopyRows(SqliteConnection target, string table)
        {
            string name = new SqlCeToken(SqlCeTokenKind.QuotedName, table).ToSqlite();
            try
            {
                // One statement: on an error SQLite undoes it whole.
                Execute(target, "INSERT INTO main." + name + " SELECT * FROM damaged." + name);
                return;
            }
            catch (SqliteException)
            {
            }
            try
            {
                using (var select = new SqliteCommand("SELECT rowid FROM damaged." + name, target))
                using (var reader = select.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        using (var insert = new SqliteCommand("INSERT OR IGNORE INTO main." + name + " SELECT * FROM damaged." + name + " WHERE rowid = @rowid", target))
                        {
                            insert.Parameters.Add(new SqliteParameter("@rowid", DbType.Int64) { Value = reader.GetInt64(0) });
                            insert.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (SqliteException)
            {
                // The rest of the table is unreadable; the rows read so far are kept.
            }
        }

        private static bool TableExists(SqliteConnection connection, string schema, string table)
        {
            using (var command = new SqliteCommand("SELECT COUNT(*) FROM " + schema + ".sqlite_master WHERE type = 'table' AND name = @name", connection))
            {
                command.Parameters.Add(new SqliteParameter("@name", DbType.String) { Value = table });
                return Convert.ToInt64(command.ExecuteScalar()) > 0;
            }
        }

        private static SqliteConnection OpenFile(string path)
        {
            var connection = new SqliteConnection("Data Source=" + path + ";Version=3;Pooling=False;FailIfMissing=True");
            connection.Open();
            return connection;
        }

        private static void Execute(SqliteConnection connection, string sql)
        {
            using (var command = new SqliteCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        private static string RequirePath(SqlCeConnectionOptions options)
        {
            if (string.IsNullOrEmpty(options.DataSource))
            {
                throw new InvalidOperationException("The LocalConnectionString property has not been initialized.");
            }
            return options.DataSource;
        }

        private static string RequireExistingFile(SqlCeConnectionOptions options)
        {
            string path = RequirePath(options);
            if (!File.Exists(path))
            {
                throw new SqlCeException(string.Format("The database file cannot be found. Check the path to the database. [ Data Source = {0} ]", path));
            }
            return path;
        }
    }
}
