/*
 * Runs the configuration wizard's commands as flows against a new server database from
 * WizardDatabase, then reads the outcome back with SQL. The tests cover the Express flow's roles,
 * settings and accounts; creating the accounts twice; turning a role off and reading it back;
 * undoing earlier commands when a later one fails; and the certificate command's stores and port
 * bindings. A JournalCommand set to fail ends a flow so the rollback can be checked. In the
 * certificate test, its hook also records the machine's state just after the certificate command
 * has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

using TelneLor.Server.Common;
using TelneLor.Server.ConfigurationWizard.Common.Commands;
using Xunit;

namespace TelneLor.Server.ConfigurationWizard.Tests
{
    /// <summary>
    /// What the wizard's commands leave in a new server database.
    /// </summary>
    public class CommandTests
    {
        private static readonly Interfaces.ISWLogger Log = WizardDatabase.Log;

        /// <summary>
        /// The three role names the tests enable and check. AllRoles maps each one to the same
        /// flag, because ManageComponentsCommand takes a dictionary from role to enabled.
        /// </summary>
        private static readonly string[] Roles = { CommonConstants.CentralServerTypeName, CommonConstants.OtiProxyTypeName, CommonConstants.MobileGateWayTypeName };

        private static Dictionary<string, bool> AllRoles(bool enable)
        {
            var roles = new Dictionary<string, bool>();
            foreach (var role in Roles)
            {
                roles.Add(role, enable);
            }
            return roles;
        }

        /// <summary>
        /// Binding a listener to port 0 lets the system pick a free loopback port. The port is read
        /// and released so the test can bind a certificate to it.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void TheExpressCommandsEnableEveryRoleWriteTheConnectionDefaultsAndCreateTheDefaultAccounts()
        {
            using (var db = new WizardDatabase())
            {
                db.State.HostName = "wizardhost";

                // The commands run in the Express order: settings and roles are loaded, every role
                // is switched on, the connection defaults and both accounts are written, and the
                // settings are saved. All of them share db.State.
                Assert.True(db.Run(s => new LoadSettingsCommand(s, Log), s => new ReadRoleConfigurationCommand(s, Log),
                                   s => new ManageComponentsCommand(AllRoles(true), s, Log), s => new ExpressConfigurationConnectComponentsCommand(s, Log),
                                   s => new CreateAdminUserCommand(s, Log), s => new CreateDefaultConsoleUserCommand(s, Log), s => new SaveSettingsCommand(s, Log)));

                foreach (var role in Roles)
                {
                    Assert.True(db.RoleEnabled(role));
                    Assert.Equal(1L, Convert.ToInt64(db.Query("SELECT [IsInitialized] FROM [RoleConfiguration] WHERE [Role] = @p0", role)));
                }
                Assert.Equal("wizardhost", db.Setting(CommonConstants.CW_ServerHost));
                Assert.Equal("6133", db.Setting(CommonConstants.CW_ServerPort));
                Assert.Equal("wizardhost", db.Setting(CommonConstants.CentralServer_TcpServerIpAddress));
                Assert.Equal("6132", db.Setting(CommonConstants.OTIProxy_TcpServerPort));
                Assert.Equal("https://wizardhost/", db.Setting(CommonConstants.OtiProxy_WebConnectivityBaseUrl));
                // The admin account is written to both user tables and flagged IsAdmin = 1 in the
                // central server table. The console user is there with IsAdmin = 0.
                Assert.Equal(1L, Convert.ToInt64(db.Query("SELECT COUNT(*) FROM [CentralServer_LicensedUsers] WHERE [LoginName] = 'admin' AND [IsAdmin] = 1")));
                Assert.Equal(1L, Convert.ToInt64(db.Query("SELECT COUNT(*) FROM [CentralServer_LicensedUsers] WHERE [LoginName] = 'user' AND [IsAdmin] = 0")));
                Assert.Equal(1L, Convert.ToInt64(db.Query("SELECT COUNT(*) FROM [LicensedUsers] WHERE [LoginName] = 'admin'")));
                Assert.Equal("admin", db.State.ServerSettings.AdminAccount.UserName);
                Assert.Equal("user", db.State.ServerSettings.UserAccount.UserName);
            }
        }

        [Fact]
        public void TheAccountCommandsCreateEachAccountOnce()
        {
            using (var db = new WizardDatabase())
            {
                db.Load();
                for (int i = 0; i < 2; i++)
                {
                    // The second pass over the same database must find both accounts and add
                    // nothing, which leaves exactly two rows below.
                    Assert.True(db.Run(s => new CreateAdminUserCommand(s, Log), s => new CreateDefaultConsoleUserCommand(s, Log)));
                }

                Assert.Equal(2L, Convert.ToInt64(db.Query("SELECT COUNT(*) FROM [CentralServer_LicensedUsers]")));
            }
        }

        [Fact]
        public void TurningRolesOffKeepsThemInitializedAndReadingTheRolesSeesTheDatabase()
        {
            using (var db = new WizardDatabase())
            {
                db.Load();
                Assert.True(db.Run(s => new ManageComponentsCommand(AllRoles(true), s, Log)));
                // Every flow of the wizard ends reloading the settings, the roles with them.
                db.Load();
                // Only the proxy role is in this dictionary, so the central server role, which is
                // left out, keeps its enabled status.
                Assert.True(db.Run(s => new ManageComponentsCommand(new Dictionary<string, bool> { { CommonConstants.OtiProxyTypeName, false } }, s, Log)));
                // Clearing the role data in the state makes the read command below fill it from
                // the database, not from what the previous command left behind.
                db.State.ServerSettings.RoleConfigurationData = null;

                Assert.True(db.Run(s => new ReadRoleConfigurationCommand(s, Log)));

                Assert.False(db.RoleEnabled(CommonConstants.OtiProxyTypeName));
                // Turning a role off changes its Status but leaves IsInitialized at 1.
                Assert.Equal(1L, Convert.ToInt64(db.Query("SELECT [IsInitialized] FROM [RoleConfiguration] WHERE [Role] = @p0", CommonConstants.OtiProxyTypeName)));
                Assert.True(db.State.ServerSettings.RoleConfigurationData.CentralServerData.IsEnabled);
                Assert.False(db.State.ServerSettings.RoleConfigurationData.OtiProxyData.IsEnabled);
            }
        }

        [Fact]
        public void AFailureLaterInTheFlowUndoesTheDatabaseChangesOfTheCommandsBefore()
        {
            using (var db = new WizardDatabase())
            {
                db.Load();

                // The last command fails, so Run returns false and the role switch and admin
                // account written before it are rolled back. Afterwards no role is enabled and
                // there are no user rows.
                Assert.False(db.Run(s => new ManageComponentsCommand(AllRoles(true), s, Log), s => new CreateAdminUserCommand(s, Log),
                                    s => new JournalCommand("fails", new List<string>(), fails: true)));

                foreach (var role in Roles)
                {
                    Assert.False(db.RoleEnabled(role));
                }
                Assert.Equal(0L, Convert.ToInt64(db.Query("SELECT COUNT(*) FROM [CentralServer_LicensedUsers]")));
            }
        }

        [Fact]
        public void TheCertificateCommandCreatesStoresRecordsAndBindsACertificateAndARollbackUndoesIt()
        {
            using (var db = new WizardDatabase())
            {
                db.Load();
                // Free ports keep the bindings off any port already in use. The service port goes
                // into CslaPort and the web port into the proxy's base URL.
                int servicePort = FreePort(), webPort = FreePort();
                db.State.ServerSettings.CslaPort = servicePort;
                db.State.ServerSettings.OtiProxySettings.WebConnectionBaseUrl = new Uri("https://localhost:" + webPort + "/");
                string thumbprint = null, boundToService = null, boundToWeb = null;
                int inMy = 0, inRoot = 0;
                bool generated = false;
                try
                {
                    var journal = new List<string>();
                    // The certificate command runs first. The failing check after it uses
                    // OnExecute to read the thumbprint, both port bindings, both store counts and
                    // the generated flag before the flow is rolled back.
                    Assert.False(db.Run(s => new SetupCertificateCommand(s, Log),
                                        s => new JournalCommand("check", journal, fails: true)
                                        {
                                            OnExecute = () =>
                                            {
                                                thumbprint = db.State.ServerSettings.CertificateThumbprint;
                                                CertManagement.TryGetCertBindedToPort(servicePort, Log, out boundToService);
                                                CertManagement.TryGetCertBindedToPort(webPort, Log, out boundToWeb);
                                                inMy = CertManagement.GetCertificatesByThumbprint(thumbprint, StoreName.My, StoreLocation.LocalMachine).Count;
                                                inRoot = CertManagement.GetCertificatesByThumbprint(thumbprint, StoreName.Root, StoreLocation.LocalMachine).Count;
                                                generated = CertManagement.IsCertificateGeneratedByTelneLor(CertManagement.FindCertificateEverywhereByThumbprint(thumbprint));
                                            }
                                        }));

                    // While the flow ran, the new certificate was bound to both ports, stored once
                    // in each of the machine's personal and root stores, and recognised as
                    // generated.
                    Assert.False(string.IsNullOrEmpty(thumbprint));
                    Assert.Equal(thumbprint, boundToService);
                    Assert.Equal(thumbprint, boundToWeb);
                    Assert.Equal(1, inMy);
                    Assert.Equal(1, inRoot);
                    Assert.True(generated);

                    string after;
                    // After the rollback, both bindings and both store entries are gone and the
                    // thumbprint setting is an empty string.
                    Assert.False(CertManagement.TryGetCertBindedToPort(servicePort, Log, out after));
                    Assert.False(CertManagement.TryGetCertBindedToPort(webPort, Log, out after));
                    Assert.Empty(CertManagement.GetCertificatesByThumbprint(thumbprint, StoreName.My, StoreLocation.LocalMachine));
                    Assert.Empty(CertManagement.GetCertificatesByThumbprint(thumbprint, StoreName.Root, StoreLocation.LocalMachine));
                    Assert.Equal(string.Empty, db.Setting(CommonConstants.General_CertificateThumbprint));
                }
                finally
                {
                    // The finally removes any binding left on the two ports, even when an
                    // assertion above has thrown.
                    CertManagement.RemoveSslBindingByThumbprint(thumbprint, servicePort, Log);
                    CertManagement.RemoveSslBindingByThumbprint(thumbprint, webPort, Log);
                }
            }
        }
    }
}
