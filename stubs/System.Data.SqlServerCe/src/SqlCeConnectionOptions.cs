// Stand-in for SQL Server Compact's connection string: written from this product's callers; not the library's code.
// Reads the SQL CE keywords and writes the matching Mono.Data.Sqlite connection string.
using System.Data.Common;
using System.Globalization;
using System.IO;

namespace System.Data.SqlServerCe
{
    internal sealed class SqlCeConnectionOptions
    {
        private const int PageSize = 4096;

        /// <summary>The full path of the database file.</summary>
        public string DataSource { get; private set; }

        /// <summary>
        /// Kept only so that it can be read back: Debian's libsqlite3 has no encryption codec, so
        /// the file is not encrypted.
        /// </summary>
        public string Password { get; private set; }

        public bool ReadOnly { get; private set; }

        public bool Exclusive { get; private set; }

        public int? LockTimeoutMilliseconds { get; private set; }

        public int? MaxDatabaseSizeMegabytes { get; private set; }

        public static SqlCeConnectionOptions Parse(string connectionString)
        {
            var options = new SqlCeConnectionOptions();
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString ?? string.Empty;
            foreach (string key in builder.Keys)
            {
                string value = Convert.ToString(builder[key], CultureInfo.InvariantCulture);
                switch (key.ToLowerInvariant())
                {
                    case "data source":
                    case "datasource":
                        options.DataSource = ResolvePath(value);
                        break;
                    case "password":
                    case "pwd":
                    case "database password":
                    case "ssce:database password":
                        options.Password = value;
                        break;
                    case "mode":
                    case "file mode":
                    case "ssce:mode":
                        string mode = value.Trim().ToLowerInvariant();
                        options.ReadOnly = mode == "read only" || mode == "shared read";
                        options.Exclusive = mode == "exclusive";
                        break;
                    case "default lock timeout":
                    case "ssce:default lock timeout":
                        options.LockTimeoutMilliseconds = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "max database size":
                    case "ssce:max database size":
                        options.MaxDatabaseSizeMegabytes = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "persist security info":
                    case "encrypt database":
                    case "ssce:encrypt database":
                        break;
                    default:
                        throw new ArgumentException(string.Format("Unknown connection option in connection string: {0}.", key));
                }
            }
            return options;
        }

        /// <summary>
        /// The SQLite connection string for the same file. The caller checks that the file exists
        /// first, as SQL CE opens only an existing database.
        /// </summary>
        public string ToSqliteConnectionString()
        {
            if (string.IsNullOrEmpty(DataSource))
            {
                throw new InvalidOperationException("The ConnectionString property has not been initialized.");
            }
            // Enlist=N: a connection never joins an ambient System.Transactions scope (the product uses
            // none, and Mono's ServiceHost.Open can leave one behind on its thread).
            string result = "Data Source=" + DataSource + ";Version=3;Pooling=False;Enlist=N";
            if (ReadOnly)
            {
                result += ";Read Only=True";
            }
            if (LockTimeoutMilliseconds.HasValue)
            {
                result += ";Default Timeout=" + Math.Max(1, (LockTimeoutMilliseconds.Value + 999) / 1000).ToString(CultureInfo.InvariantCulture);
            }
            if (MaxDatabaseSizeMegabytes.HasValue)
            {
                result += ";Page Size=" + PageSize.ToString(CultureInfo.InvariantCulture) +
                          ";Max Page Count=" + ((long)MaxDatabaseSizeMegabytes.Value * 1024 * 1024 / PageSize).ToString(CultureInfo.InvariantCulture);
            }
            return result;
        }

        /// <summary>
        /// |DataDirectory| is the AppDomain's DataDirectory, else its base folder; Windows
        /// separators become this system's; a relative path is taken from the current folder.
        /// </summary>
        private static string ResolvePath(string path)
        {
            const string dataDirectory = "|DataDirectory|";
            path = path.Trim();
            if (path.StartsWith(dataDirectory, StringComparison.OrdinalIgnoreCase))
            {
                string root = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
                if (string.IsNullOrEmpty(root))
                {
                    root = AppDomain.CurrentDomain.BaseDirectory;
                }
                path = Path.Combine(root, path.Substring(dataDirectory.Length).TrimStart('\\', '/'));
            }
            if (Path.DirectorySeparatorChar == '/')
            {
                path = path.Replace('\\', '/');
            }
            return Path.GetFullPath(path);
        }
    }
}
