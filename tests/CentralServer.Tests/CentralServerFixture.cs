using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Configuration.Tools.Database;
using TelneLor.Server.Executive;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using TelneLor.Server.Tests;
using Csla;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Xunit;

// The role's parts are process-wide singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneLor.Server.RoleCentralServer.Tests
{
    [CollectionDefinition("Central Server")]
    public class CentralServerCollection : ICollectionFixture<CentralServerFixture>
    {
    }

    /// <summary>
    /// The Central Server role started the way the server starts it: found among the assemblies
    /// beside this one, enabled in RoleConfiguration, loaded with the server's settings cache. The
    /// database is a new file made by the product's schema script in a temporary folder; the
    /// server port is a free loopback port with a new self-signed certificate bound to it. The OTI
    /// Proxy role is enabled and made, not started: the Central Server then opens its long-poll
    /// channel, whose proxy end (LongPoll) the tests drive.
    /// </summary>
    public sealed class CentralServerFixture : IDisposable
    {
        public const string CentralServerRoleName = "TelneLor.Server.RoleCentralServer.Executive.ExecutiveSubSystems";
        private const string OtiProxyRoleName = "TelneLor.Server.RoleOTIProxy.Executive.ExecutiveSubSystems";

        private readonly CancellationTokenSource shutdown = new CancellationTokenSource();
        private readonly TestCertificate certificate = TestCertificate.Create(false);

        public CentralServerFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "CentralServerTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder);
            Environment.SetEnvironmentVariable("CENTRALSERVER_TESTS", Folder);
            Port = TestHost.FreePort();
            certificate.BindToHttpListenerPort(Port);

            DatabaseOperations.CreateDatabase(ConnectionString, new SWLogger());
            Execute("UPDATE [Settings] SET [Value] = @p0 WHERE [Name] = 'CW_ServerPort'", Port.ToString());
            Execute("UPDATE [RoleConfiguration] SET [Status] = 1 WHERE [Role] IN (@p0, @p1)", CentralServerRoleName, OtiProxyRoleName);

            foreach (Type type in new Plugin().GetClasses<IExecutiveSubSystems>().Where(t => t.FullName == CentralServerRoleName || t.FullName == OtiProxyRoleName))
            {
                ServiceProvider.Instance.RegisterService(type, Activator.CreateInstance(type));
            }
            Role = ServiceProvider.Instance.GetServices<IExecutiveSubSystems>().Single(r => r.GetType().FullName == CentralServerRoleName);
            Assert.True(Role.Enabled);

            // The server core's data portal host (its start registers the service protection the
            // role's commands look up), then the proxy's end of the long-poll channel, as the OTI
            // Proxy role's start opens it.
            Assert.True(CslaDataPortalServer.Start(new SWLogger()));
            LongPoll.Start();
            Role.LoadSubsystems(shutdown.Token, TestHost.ServerSettingsCache());
            Role.IsRunning = true;

            // The client side trusts the test certificate (appended after the role's own check).
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, errors) => true;
        }

        public string Folder { get; private set; }

        public int Port { get; private set; }

        public IExecutiveSubSystems Role { get; private set; }

        public static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["TelneLorDB"].ConnectionString; }
        }

        /// <summary>
        /// Runs the call as the server runs a console's request or a job's pass: on a thread of its
        /// own, signed in as the server. The licence check (CslaAuthorizationProvider) runs on
        /// the first data portal call of a context and marks the context checked, so a thread of
        /// its own is a context that has not been checked yet.
        /// </summary>
        public static T OnOwnThread<T>(Func<T> call)
        {
            T result = default(T);
            OnOwnThread(() => { result = call(); });
            return result;
        }

        public static void OnOwnThread(Action call)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    ApplicationContext.LocalContext["CslaIdentity"] = CentralServerIdentity.CreateServerIdentity();
                    call();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.Start();
            thread.Join();
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Runs a statement whose parameters are @p0, @p1 ...
        /// </summary>
        public static int Execute(string sql, params object[] values)
        {
            return Run(sql, values, command => command.ExecuteNonQuery());
        }

        public static object Scalar(string sql, params object[] values)
        {
            return Run(sql, values, command => command.ExecuteScalar());
        }

        private static T Run<T>(string sql, object[] values, Func<SqlCeCommand, T> run)
        {
            using (var connection = new SqlCeConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new SqlCeCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                    }
                    return run(command);
                }
            }
        }

        /// <summary>
        /// Stores a Central Server user through the role's data access layer, with the password
        /// hashed as the business object's check reads it (SHA-1 of the UTF-8 password and salt).
        /// </summary>
        public static Guid AddUser(string loginName, string password, int licenseType, string sid = null, string syncSourceIds = null)
        {
            var salt = Guid.NewGuid().ToByteArray();
            byte[] hash;
            using (var sha = SHA1.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password).Concat(salt).ToArray());
            }
            var id = Guid.NewGuid();
            var now = DateTime.UtcNow;
            var dal = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            using (var connection = new SqlCeConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    Assert.True(dal.Insert(id, loginName, loginName, now, now, now, true, licenseType, true, string.Empty, false,
                        sid == null ? hash : null, sid == null ? salt : null, sid, syncSourceIds, transaction));
                    transaction.Commit();
                }
            }
            return id;
        }

        public void Dispose()
        {
            try
            {
                Role.UnloadSubsystems();
            }
            finally
            {
                CslaDataPortalServer.Stop(new SWLogger());
                shutdown.Cancel();
                certificate.Dispose();
                try
                {
                    Directory.Delete(Folder, true);
                }
                catch (IOException)
                {
                    // A file still held open stays in the temporary folder.
                }
            }
        }
    }
}
