using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using TelneLor.Server.Common;
using TelneLor.Server.Configuration.Tools.UserManagement;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using Xunit;

// The role's parts are process-wide singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneLor.Server.RoleMobileGateway.Tests
{
    [CollectionDefinition("Mobile Gateway")]
    public class GatewayCollection : ICollectionFixture<GatewayFixture>
    {
    }

    /// <summary>
    /// The Mobile Gateway role started the way the server starts it: found among the assemblies
    /// beside this one, enabled in RoleConfiguration, loaded with the server's settings cache. The
    /// database is a new file made by the product's schema script; the gateway port and the
    /// server's (pairing) port are free loopback ports; the server certificate is a new
    /// self-signed one in the local machine's personal store and bound to the server port.
    /// </summary>
    public sealed class GatewayFixture : IDisposable
    {
        private const string GatewayRoleName = "TelneLor.Server.RoleMobileGateway.Executive.ExecutiveSubSystems";

        private readonly CancellationTokenSource shutdown = new CancellationTokenSource();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "MobileGatewayTests-" + Guid.NewGuid().ToString("N"));

        public GatewayFixture()
        {
            try
            {
                Start();
            }
            catch
            {
                // xunit disposes no fixture whose constructor failed.
                Dispose();
                throw;
            }
        }

        private void Start()
        {
            GatewayPort = FreePort();
            ServerPort = FreePort();
            ServerCertificate = TestCertificate.Create(true);
            ServerCertificate.AddToStore(StoreName.My);
            ServerCertificate.BindToHttpListenerPort(ServerPort);

            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            CreateDatabase();
            Execute("UPDATE [Settings] SET [Value] = @Value WHERE [Name] = @Name", "MobileGateway_GatewayPortNumber", GatewayPort.ToString());
            Execute("UPDATE [Settings] SET [Value] = @Value WHERE [Name] = @Name", "CW_ServerPort", ServerPort.ToString());
            Execute("UPDATE [Settings] SET [Value] = @Value WHERE [Name] = @Name", "General_CertificateThumbprint", ServerCertificate.Certificate.Thumbprint);
            Execute("UPDATE [RoleConfiguration] SET [Status] = 1 WHERE [Role] = @Name", GatewayRoleName, null);
            using (IDbConnection connection = Database.CreateConnection())
            {
                // The default admin users, as the configuration tools seed them.
                AdminUser.CreateAdminUser(connection, "localhost", ServerPort.ToString(), new SWLogger());
            }

            Type roleType = new Plugin().GetClasses<IExecutiveSubSystems>().Single(t => t.FullName == GatewayRoleName);
            Role = (IExecutiveSubSystems)Activator.CreateInstance(roleType);
            ServiceProvider.Instance.RegisterService(roleType, Role);
            Assert.True(Role.Enabled);
            SettingsCache = ServerSettingsCache();
            Role.LoadSubsystems(shutdown.Token, SettingsCache);
            Role.IsRunning = true;
        }

        public int GatewayPort { get; private set; }

        public int ServerPort { get; private set; }

        public TestCertificate ServerCertificate { get; private set; }

        public IExecutiveSubSystems Role { get; private set; }

        /// <summary>The server core's settings cache, as handed to the role.</summary>
        public ISettingsCache SettingsCache { get; private set; }

        public static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["TelneLorDB"].ConnectionString; }
        }

        /// <summary>
        /// Runs a statement with @Name and @Value parameters (null leaves @Value out).
        /// </summary>
        public static void Execute(string sql, string name, string value)
        {
            using (var connection = new SqlCeConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new SqlCeCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@Name", name);
                    if (value != null)
                    {
                        command.Parameters.AddWithValue("@Value", value);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        public static string ReadSetting(string name)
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

        public void Dispose()
        {
            try
            {
                if (Role != null && Role.IsRunning)
                {
                    Role.UnloadSubsystems();
                }
            }
            finally
            {
                shutdown.Cancel();
                if (ServerCertificate != null)
                {
                    ServerCertificate.Dispose();
                }
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                    // A file still held open stays in the temporary folder.
                }
            }
        }

        /// <summary>
        /// The server core's (internal) settings cache, which the core hands to each role.
        /// </summary>
        private static ISettingsCache ServerSettingsCache()
        {
            Type cacheType = typeof(TelneLor.Server.Executive.LicensingManager).Assembly.GetType("TelneLor.Server.Executive.SettingsCache", true);
            return (ISettingsCache)cacheType.GetProperty("Instance").GetValue(null, null);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Every command of the schema script (separated by GO lines), without its guard comments.
        /// </summary>
        private static void CreateDatabase()
        {
            using (var engine = new SqlCeEngine(ConnectionString))
            {
                engine.CreateDatabase();
            }

            string script;
            using (var stream = typeof(GatewayFixture).Assembly.GetManifestResourceStream("CreateDatabase.sqlce"))
            using (var reader = new StreamReader(stream))
            {
                script = reader.ReadToEnd();
            }

            using (var connection = new SqlCeConnection(ConnectionString))
            {
                connection.Open();
                var statement = new List<string>();
                foreach (var line in script.Replace("\r", string.Empty).Split('\n').Concat(new[] { "GO" }))
                {
                    if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                    {
                        string text = string.Join("\n", statement).Trim();
                        if (text.Length > 0)
                        {
                            using (var command = new SqlCeCommand(text, connection))
                            {
                                command.ExecuteNonQuery();
                            }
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

    /// <summary>
    /// A new self-signed certificate, made with Mono's X.509 builder. One with a private key can
    /// go to a local machine store (its key in the machine key container Mono looks up for it)
    /// and be bound to a port for HttpListener (~/.config/.mono/httplistener/PORT.cer and .pvk).
    /// Dispose takes it out of every place it was put.
    /// </summary>
    public sealed class TestCertificate : IDisposable
    {
        /// <summary>A random serial number kept positive (high bit clear), as X.509 wants it.</summary>
        private static byte[] PositiveSerialNumber()
        {
            byte[] serial = Guid.NewGuid().ToByteArray();
            serial[0] &= 0x7F;
            return serial;
        }

        private readonly RSACryptoServiceProvider key;
        private readonly string keyContainerName;
        private readonly List<StoreName> stores = new List<StoreName>();
        private readonly List<string> files = new List<string>();

        private TestCertificate(RSACryptoServiceProvider key, byte[] rawData, string keyContainerName)
        {
            this.key = key;
            this.keyContainerName = keyContainerName;
            Certificate = new X509Certificate2(rawData);
        }

        public X509Certificate2 Certificate { get; private set; }

        public static TestCertificate Create(bool withPrivateKey)
        {
            var key = new RSACryptoServiceProvider(2048);
            var builder = new Mono.Security.X509.X509CertificateBuilder(3);
            builder.SerialNumber = PositiveSerialNumber();
            builder.IssuerName = "CN=localhost";
            builder.SubjectName = "CN=localhost";
            builder.NotBefore = DateTime.UtcNow.AddDays(-1);
            builder.NotAfter = DateTime.UtcNow.AddDays(30);
            builder.SubjectPublicKey = key;
            builder.Hash = "SHA256";
            byte[] rawData = builder.Sign(key);

            string keyContainerName = null;
            if (withPrivateKey)
            {
                // Mono finds a stored certificate's private key in the machine key container
                // named by the hex of the certificate's hash.
                var monoCertificate = new Mono.Security.X509.X509Certificate(rawData);
                keyContainerName = BitConverter.ToString(monoCertificate.Hash).Replace("-", string.Empty);
                // The key is persisted once imported (persisting first would keep a generated one).
                var container = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = keyContainerName, Flags = CspProviderFlags.UseMachineKeyStore });
                container.ImportParameters(key.ExportParameters(true));
                container.PersistKeyInCsp = true;
            }
            return new TestCertificate(key, rawData, keyContainerName);
        }

        public void AddToStore(StoreName storeName)
        {
            var store = new X509Store(storeName, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Add(Certificate);
            store.Close();
            stores.Add(storeName);
        }

        /// <summary>
        /// Marks a store this certificate was put in by someone else, so Dispose removes it.
        /// </summary>
        public void RemoveFromStoreOnDispose(StoreName storeName)
        {
            stores.Add(storeName);
        }

        public void BindToHttpListenerPort(int port)
        {
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
            Directory.CreateDirectory(directory);
            string certificateFile = Path.Combine(directory, port + ".cer");
            string keyFile = Path.Combine(directory, port + ".pvk");
            File.WriteAllBytes(certificateFile, Certificate.RawData);
            files.Add(certificateFile);
            new Mono.Security.Authenticode.PrivateKey { RSA = key }.Save(keyFile);
            files.Add(keyFile);
        }

        public void Dispose()
        {
            foreach (var storeName in stores)
            {
                CertificateValidation.DeleteCertificateByThumbprint(Certificate.Thumbprint, storeName, StoreLocation.LocalMachine);
            }

            foreach (var file in files)
            {
                File.Delete(file);
            }

            if (keyContainerName != null)
            {
                var container = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = keyContainerName, Flags = CspProviderFlags.UseMachineKeyStore });
                container.PersistKeyInCsp = false;
                container.Clear();
            }
        }
    }
}
