using System;
using System.Configuration;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using Xunit;

// The fixtures change process-wide state (AppDomain DataDirectory, PATH), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneLor.Server.Common.Tests
{
    /// <summary>
    /// A fresh database file in a temp folder, named by the test app.config's TelneLorDB entry
    /// through |DataDirectory|, with the tables the tests need.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "CommonTests_" + Guid.NewGuid().ToString("N"));

        public DatabaseFixture()
        {
            Directory.CreateDirectory(Folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder);
            using (var engine = new SqlCeEngine(ConnectionString))
            {
                engine.CreateDatabase();
            }
            Execute(
                "CREATE TABLE [RoleConfiguration] ([Role] nvarchar(256) NOT NULL PRIMARY KEY, [Status] bit NULL, [IsInitialized] bit NULL)",
                "CREATE TABLE [CentralServer_HostLists] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [Name] nvarchar(256) NULL, [ParentId] uniqueidentifier NULL, [ListType] int DEFAULT 0 NOT NULL, [Owner] uniqueidentifier NULL)",
                "CREATE TABLE [CentralServer_LicensedUsers] ([ID] uniqueidentifier NOT NULL PRIMARY KEY, [LoginName] nvarchar(128) NOT NULL, [SyncSource_ID] nvarchar(4000) NULL, [MarkedAsDeleted] bit NULL)",
                "CREATE TABLE [OTIProxy_Session] ([SessionId] nvarchar(128) NOT NULL PRIMARY KEY, [CreationDate] datetime NULL, [LastModified] datetime NULL, [IpAddress] nvarchar(64) NULL, [SessionState] int DEFAULT 0 NOT NULL, [UserId] uniqueidentifier NULL, [Traffic] bigint DEFAULT 0 NOT NULL)",
                "CREATE TABLE [Probe] ([Value] int NOT NULL)");
        }

        public static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["TelneLorDB"].ConnectionString; }
        }

        /// <summary>
        /// Runs each statement on its own connection outside any shared scope.
        /// </summary>
        public static void Execute(params string[] statements)
        {
            using (IDbConnection connection = Database.CreateConnection(ConnectionString))
            {
                connection.Open();
                foreach (string statement in statements)
                {
                    using (IDbCommand command = Database.CreateCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        public static object Scalar(string query)
        {
            using (IDbConnection connection = Database.CreateConnection(ConnectionString))
            {
                connection.Open();
                using (IDbCommand command = Database.CreateCommand(query, connection))
                {
                    return command.ExecuteScalar();
                }
            }
        }

        public void Dispose()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", null);
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }

    /// <summary>
    /// A stand-in netsh.exe first on PATH: it appends its arguments to a file and prints the
    /// output and exits with the code a test sets.
    /// </summary>
    public sealed class NetshFixture : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "CommonTestsNetsh_" + Guid.NewGuid().ToString("N"));
        private readonly string originalPath = Environment.GetEnvironmentVariable("PATH");

        public NetshFixture()
        {
            Directory.CreateDirectory(folder);
            string script = Path.Combine(folder, "netsh.exe");
            File.WriteAllText(script, "#!/bin/sh\nd=$(dirname \"$0\")\necho \"$@\" >> \"$d/args\"\ncat \"$d/output\"\nexit $(cat \"$d/code\")\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + originalPath);
        }

        public void Prepare(string output, int exitCode)
        {
            File.WriteAllText(Path.Combine(folder, "output"), output);
            File.WriteAllText(Path.Combine(folder, "code"), exitCode.ToString());
            File.Delete(Path.Combine(folder, "args"));
        }

        /// <summary>
        /// The argument line of each netsh run since Prepare.
        /// </summary>
        public string[] Calls
        {
            get
            {
                string file = Path.Combine(folder, "args");
                return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", originalPath);
            Directory.Delete(folder, true);
        }
    }
}
