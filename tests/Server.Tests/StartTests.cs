/*
 * Defines three test role executives and checks how the server starts: the tables and default rows
 * that InitDatabase builds, and which roles ExecutiveSubSystems.Start loads. A role loads only
 * when its type carries ExecutiveSubSystems(true) and its RoleConfiguration row is enabled. Each
 * TestRole reads its enabled state when constructed and records the settings cache handed to
 * LoadSubsystems and whether UnloadSubsystems ran. After Start and Stop, the test can read from
 * the instances in ServiceProvider what the server did with each one.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;

using TelneLor.Server.Common;
using TelneLor.Server.Common.RoleConfiguration;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.Configuration.Tools.Database;
using TelneLor.Server.Interfaces;
using Xunit;

namespace TelneLor.Server.Executive.Tests
{
    /// <summary>
    /// A role executive for the discovery test: enabled as its RoleConfiguration row says, as
    /// the product's role executives are, and recording what the server does with it.
    /// </summary>
    public abstract class TestRole : IExecutiveSubSystems
    {
        protected TestRole()
        {
            // The state is read when the instance is built, so the RoleConfiguration rows must
            // exist before Start creates the roles.
            Enabled = RoleConfigurationReader.GetRoleState(GetType());
        }

        public bool Enabled { get; private set; }

        /// <summary>
        /// Nothing in TestRole sets this, so a true value comes from the server's start.
        /// </summary>
        public bool IsRunning { get; set; }

        /// <summary>
        /// This stays null until LoadSubsystems runs, so null means the role was never loaded.
        /// </summary>
        public ISettingsCache LoadedWith { get; private set; }

        public bool Unloaded { get; private set; }

        public void InstallExtraItems()
        {
        }

        public void UninstallExtraItems()
        {
        }

        public void LoadSubsystems(CancellationToken cancellationToken, ISettingsCache settingsCache)
        {
            LoadedWith = settingsCache;
        }

        public void UnloadSubsystems()
        {
            Unloaded = true;
        }
    }

    [ExecutiveSubSystems(true)]
    public class EnabledTestRole : TestRole
    {
    }

    /// <summary>
    /// The attribute is the same as on EnabledTestRole; only the false Status in its
    /// RoleConfiguration row differs.
    /// </summary>
    [ExecutiveSubSystems(true)]
    public class DisabledTestRole : TestRole
    {
    }

    /// <summary>
    /// Its row is enabled, yet the test expects no instance of it among the services.
    /// </summary>
    [ExecutiveSubSystems(false)]
    public class UnsecuredTestRole : TestRole
    {
    }

    /// <summary>
    /// The server's start: the database it builds and the role executives it finds and loads.
    /// </summary>
    [Collection("Server")]
    public class StartTests
    {
        private readonly ServerFixture fixture;

        public StartTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void InitDatabaseBuildsTheDatabaseFromTheSchema()
        {
            Assert.True(File.Exists(ServerFixture.DatabaseFile));
            foreach (string table in new[] { "DatabaseInfo", "Settings", "RoleConfiguration", "CentralServer_LicensedUsers", "LicensedUsers",
                "CentralServer_LicensedSessions", "CentralServer_HostLists", "CentralServer_HostEntries", "CentralServer_SyncSources",
                "CentralServer_SyncGroups", "CentralServer_UnattendedAgents", "CentralServer_UnattendedCertificates",
                "CentralServer_UnattendedAgentApprovalTickets", "OTIProxy_Session" })
            {
                // COUNT throws if the table is missing, and the count itself is ignored.
                ServerFixture.Scalar("SELECT COUNT(*) FROM [" + table + "]");
            }

            RoleConfigurationData roles;
            using (IDbConnection connection = Database.CreateConnection())
            {
                roles = RoleConfigurationReader.GetComponentConfigurationData(connection);
            }
            foreach (var role in new[] { roles.CentralServerData, roles.MobileGatewayData, roles.OtiProxyData })
            {
                Assert.NotNull(role);
                // In a fresh database all three product roles are present and switched off.
                Assert.False(role.IsEnabled);
            }

            Assert.Equal(36L, Convert.ToInt64(ServerFixture.Scalar("SELECT COUNT(*) FROM [Settings]")));
            Assert.Equal("localhost", ServerFixture.GetSetting(CommonConstants.CW_ServerHost));
            Assert.Equal("6132", ServerFixture.GetSetting("CentralServer_MrcListeningPort"));
            // The stored DatabaseVersion must equal the version of the assembly holding
            // DatabaseOperations.
            Assert.Equal(typeof(DatabaseOperations).Assembly.GetName().Version.ToString(),
                ServerFixture.Scalar("SELECT [Value] FROM [DatabaseInfo] WHERE [Name] = @Name", "Name", "DatabaseVersion"));
        }

        [Fact]
        public void StartLoadsTheEnabledRoleAndSkipsTheOthers()
        {
            foreach (var role in new[] { typeof(EnabledTestRole), typeof(UnsecuredTestRole), typeof(DisabledTestRole) })
            {
                // Status is a bool, so Scalar binds it as Bit: true for the enabled and unsecured
                // roles, false for the disabled one.
                ServerFixture.Scalar("INSERT INTO [RoleConfiguration] ([Role], [Status], [IsInitialized]) VALUES (@Role, @Status, 0)",
                    "Role", role.FullName, "Status", role != typeof(DisabledTestRole));
            }

            // No plug-in folder of its own: the roles are found among the loaded assemblies.
            ExecutiveSubSystems.SetPlugin(new Plugin(() => fixture.TempFolder));
            // Start runs off the test thread, as the host start does in DataPortalHostTests.
            ServerFixture.OnOwnThread(() =>
            {
                ExecutiveSubSystems.Instance.Start();
                return true;
            });

            var roles = ServiceProvider.Instance.GetServices<IExecutiveSubSystems>();
            // Single throws unless exactly one instance of each type is registered.
            var enabled = roles.OfType<EnabledTestRole>().Single();
            var disabled = roles.OfType<DisabledTestRole>().Single();
            try
            {
                Assert.Empty(roles.OfType<UnsecuredTestRole>());
                Assert.True(enabled.IsRunning);
                Assert.Same(SettingsCache.Instance, enabled.LoadedWith);
                Assert.False(disabled.IsRunning);
                Assert.Null(disabled.LoadedWith);
            }
            finally
            {
                // Stop runs in finally, so the roles do not stay running for later tests in the
                // collection when an assertion fails.
                ExecutiveSubSystems.Instance.Stop();
            }
            Assert.True(enabled.Unloaded);
            // Stop unloads the enabled role but leaves alone the one that was never loaded.
            Assert.False(disabled.Unloaded);
        }
    }
}
