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
using TelneLor.Server.Configuration.Tools.Database;
using TelneLor.Server.Configuration.Tools.UserManagement;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Tests;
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
            GatewayPort = TestHost.FreePort();
            ServerPort = TestHost.FreePort();
            ServerCertificate = TestCertificate.Create(true);
            ServerCertificate.AddToStore(StoreName.My);
            ServerCertificate.BindToHttpListenerPort(ServerPort);

            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            DatabaseOperations.CreateDatabase(ConnectionString, new SWLogger());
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
            SettingsCache = TestHost.ServerSettingsCache();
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

    }
}
