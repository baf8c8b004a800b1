using System;
using System.Configuration;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Configuration.Tools.Database;
using TelneLor.Server.Executive;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Tests;
using Xunit;

// The role's parts are process-wide singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneLor.Server.RoleOTIProxy.Tests
{
    [CollectionDefinition("OTI Proxy")]
    public class OtiProxyCollection : ICollectionFixture<OtiProxyFixture>
    {
    }

    /// <summary>
    /// The OTI Proxy role started the way the server starts it: the server core's data portal host
    /// opened, the role found among the assemblies beside this one, enabled in RoleConfiguration and
    /// loaded with the server's settings cache. The database is a new file made by the product's
    /// database setup; the web connectivity base address (SignalR and download server), the console's
    /// TCP port and the server's (WCF) port are free loopback ports, the two HTTPS ones bound to a new
    /// self-signed certificate.
    /// </summary>
    public sealed class OtiProxyFixture : IDisposable
    {
        private readonly ISWLogger log = new SWLogger();
        private readonly CancellationTokenSource shutdown = new CancellationTokenSource();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "OtiProxyTests-" + Guid.NewGuid().ToString("N"));
        private readonly TestCertificate webCertificate = TestCertificate.Create(false);
        private readonly TestCertificate serverCertificate = TestCertificate.Create(false);
        private readonly RemoteCertificateValidationCallback previousCallback;
        private string entryProgram;

        public OtiProxyFixture()
        {
            WebPort = TestHost.FreePort();
            TcpPort = TestHost.FreePort();
            ServerPort = TestHost.FreePort();
            webCertificate.BindToHttpListenerPort(WebPort);
            serverCertificate.BindToHttpListenerPort(ServerPort);
            previousCallback = ServicePointManager.ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.Subject == "CN=localhost";

            try
            {
                Start();
            }
            catch
            {
                Cleanup();
                throw;
            }
        }

        private void Start()
        {
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            DatabaseOperations.CreateDatabase(Path.Combine(folder, "TelneLorDB.sdf"), log);
            Execute("UPDATE [Settings] SET [Value] = @Value WHERE [Name] = @Name", CommonConstants.OtiProxy_WebConnectivityBaseUrl, BaseUrl);
            Execute("UPDATE [Settings] SET [Value] = @Value WHERE [Name] = @Name", CommonConstants.OTIProxy_TcpServerPort, TcpPort.ToString());
            Execute("UPDATE [Settings] SET [Value] = @Value WHERE [Name] = @Name", CommonConstants.CW_ServerPort, ServerPort.ToString());
            Execute("UPDATE [RoleConfiguration] SET [Status] = 1 WHERE [Role] = @Name", CommonConstants.OtiProxyTypeName, null);

            entryProgram = RunEntryProgram();
            Assert.True(CslaDataPortalServer.Start(log));
            Type roleType = new Plugin().GetClasses<IExecutiveSubSystems>().Single(t => t.FullName == CommonConstants.OtiProxyTypeName);
            Role = (IExecutiveSubSystems)Activator.CreateInstance(roleType);
            ServiceProvider.Instance.RegisterService(roleType, Role);
            Assert.True(Role.Enabled);
            Role.LoadSubsystems(shutdown.Token, TestHost.ServerSettingsCache());
            Role.IsRunning = true;
        }

        public int WebPort { get; private set; }

        public int TcpPort { get; private set; }

        public int ServerPort { get; private set; }

        public IExecutiveSubSystems Role { get; private set; }

        /// <summary>
        /// The OTI Proxy's web connectivity base address.
        /// </summary>
        public string BaseUrl
        {
            get { return string.Format("https://localhost:{0}/TelneLor/OTI", WebPort); }
        }

        private static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["TelneLorDB"].ConnectionString; }
        }

        /// <summary>
        /// Runs a statement with @Name and @Value parameters (null leaves @Value out).
        /// </summary>
        public static void Execute(string sql, string name, object value)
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

        /// <summary>
        /// The first column of the first row a query with a @Name parameter gives, or null.
        /// </summary>
        public static object Query(string sql, string name)
        {
            using (var connection = new SqlCeConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new SqlCeCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@Name", name);
                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Waits up to ten seconds for the condition.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.UtcNow > until)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        public void Dispose()
        {
            try
            {
                Role.UnloadSubsystems();
                CslaDataPortalServer.Stop(log);
            }
            finally
            {
                Cleanup();
            }
        }

        private void Cleanup()
        {
            shutdown.Cancel();
            ServicePointManager.ServerCertificateValidationCallback = previousCallback;
            if (entryProgram != null)
            {
                File.Delete(entryProgram);
            }
            webCertificate.Dispose();
            serverCertificate.Dispose();
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // A file still held open stays in the temporary folder.
            }
        }

        /// <summary>
        /// The server's parts find their files beside the entry assembly (the server's exe), which
        /// the test runner's domain lacks: this runs an empty program, made beside this assembly, in
        /// the domain, which makes it the entry assembly. Returns its file.
        /// </summary>
        private static string RunEntryProgram()
        {
            string directory = Path.GetDirectoryName(typeof(OtiProxyFixture).Assembly.Location);
            var name = new AssemblyName("OtiProxy.Tests.Program");
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, directory);
            TypeBuilder program = assembly.DefineDynamicModule(name.Name, name.Name + ".exe").DefineType("Program", TypeAttributes.Public);
            MethodBuilder main = program.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            main.GetILGenerator().Emit(OpCodes.Ret);
            program.CreateType();
            assembly.SetEntryPoint(main);
            assembly.Save(name.Name + ".exe");

            string file = Path.Combine(directory, name.Name + ".exe");
            AppDomain.CurrentDomain.ExecuteAssembly(file);
            Assert.Equal(directory, Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            return file;
        }
    }
}
