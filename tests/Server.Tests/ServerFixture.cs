using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Tests;
using Xunit;

// The database beside the assemblies, the data portal settings, the signed-in user and the
// ServiceProvider are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneLor.Server.Executive.Tests
{
    /// <summary>
    /// The server's folder as its start leaves it: Database.InitDatabase has made TelneLorDB.sdf
    /// beside the assemblies (through InstallHelper setupdb), the data portal's port setting names
    /// a free loopback port, and a certificate for that port is where Mono's HttpListener looks
    /// for it (~/.config/.mono/httplistener/PORT.cer and .pvk). Dispose removes all of it.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly string TempFolder = Path.Combine(Path.GetTempPath(), "ServerTests_" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        public readonly X509Certificate2 Certificate;
        private readonly TestCertificate certificate = TestCertificate.Create(false);

        public ServerFixture()
        {
            Directory.CreateDirectory(TempFolder);
            DeleteDatabaseFiles();
            Database.InitDatabase();

            Port = TestHost.FreePort();
            certificate.BindToHttpListenerPort(Port);
            Certificate = certificate.Certificate;

            // What the configuration wizard stores: the server's port and certificate.
            SetSetting(CommonConstants.CW_ServerPort, Port.ToString());
            SetSetting(CommonConstants.General_CertificateThumbprint, Certificate.Thumbprint);
            ServiceProvider.Instance.DropService(typeof(ServerSettings));
        }

        public static string DatabaseFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Database.DBFILENAME); }
        }

        public static object Scalar(string query, params object[] nameValuePairs)
        {
            using (IDbConnection connection = Database.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = Database.CreateCommand(query, connection))
                {
                    for (int i = 0; i < nameValuePairs.Length; i += 2)
                    {
                        var value = nameValuePairs[i + 1];
                        command.Parameters.Add(Database.CreateParameter((string)nameValuePairs[i], value is bool ? SqlDbType.Bit : SqlDbType.NVarChar, value));
                    }
                    return command.ExecuteScalar();
                }
            }
        }

        public static string GetSetting(string name)
        {
            return (string)Scalar("SELECT [Value] FROM [Settings] WHERE [Name] = @Name", "Name", name);
        }

        public static void SetSetting(string name, string value)
        {
            Scalar("UPDATE [Settings] SET [Value] = @Value WHERE [Name] = @Name", "Value", value, "Name", name);
        }

        /// <summary>
        /// Runs a call on a thread of its own: Mono's ServiceHost.Open leaves an ambient
        /// transaction on the thread that opens it.
        /// </summary>
        public static T OnOwnThread<T>(Func<T> call)
        {
            T result = default(T);
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    result = call();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw new InvalidOperationException("The call on its own thread failed.", error);
            }
            return result;
        }

        private static void DeleteDatabaseFiles()
        {
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, Database.DBFILENAME + "*"))
            {
                File.Delete(file);
            }
        }

        public void Dispose()
        {
            certificate.Dispose();
            DeleteDatabaseFiles();
            Directory.Delete(TempFolder, true);
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
