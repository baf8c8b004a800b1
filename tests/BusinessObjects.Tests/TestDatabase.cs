using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;

using Xunit;

// The data portal settings and the signed-in user are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneLor.Server.BusinessObjects.Tests
{
    /// <summary>
    /// The server database for the tests: a new file in a temporary folder holding the Settings
    /// table and rows made by the Settings part of the product's schema script.
    /// </summary>
    internal static class TestDatabase
    {
        private static readonly object syncLock = new object();
        private static bool created;

        private static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["TelneLorDB"].ConnectionString; }
        }

        public static void EnsureCreated()
        {
            lock (syncLock)
            {
                if (created)
                {
                    return;
                }

                var folder = Path.Combine(Path.GetTempPath(), "BusinessObjectsTests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                AppDomain.CurrentDomain.SetData("DataDirectory", folder);

                using (var engine = new SqlCeEngine(ConnectionString))
                {
                    engine.CreateDatabase();
                }

                using (var connection = new SqlCeConnection(ConnectionString))
                {
                    connection.Open();
                    foreach (var statement in SettingsStatements())
                    {
                        using (var command = new SqlCeCommand(statement, connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }

                created = true;
            }
        }

        /// <summary>
        /// Reads a setting's stored value straight from the table.
        /// </summary>
        public static string ReadValue(string name)
        {
            using (var connection = new SqlCeConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new SqlCeCommand("SELECT [Value] FROM [Settings] WHERE [Name] = @Name", connection))
                {
                    command.Parameters.AddWithValue("@Name", name);
                    return (string)command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// The script's commands (separated by GO lines) that make or fill the Settings table,
        /// without their guard comments.
        /// </summary>
        private static IEnumerable<string> SettingsStatements()
        {
            string script;
            using (var stream = typeof(TestDatabase).Assembly.GetManifestResourceStream("CreateDatabase.sqlce"))
            using (var reader = new StreamReader(stream))
            {
                script = reader.ReadToEnd();
            }

            var statement = new List<string>();
            foreach (var line in script.Replace("\r", string.Empty).Split('\n').Concat(new[] { "GO" }))
            {
                if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                {
                    var text = string.Join("\n", statement).Trim();
                    if (text.StartsWith("CREATE TABLE [Settings]") || text.StartsWith("INSERT INTO [Settings]"))
                    {
                        yield return text;
                    }

                    statement.Clear();
                }
                else if (!line.TrimStart().StartsWith("--"))
                {
                    statement.Add(line);
                }
            }
        }
    }
}
