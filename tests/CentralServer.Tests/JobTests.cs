/*
 * Drives the Central Server role's background jobs against the one CentralServerFixture that the
 * collection shares. Rows are written through the role's data access objects or raw SQL. Jobs come
 * from ServiceProvider, or from the role's private fields by reflection, and each outcome is read
 * back from the database, the XML sync logs under the fixture folder, or the long-poll replies.
 * Calls that go through the data portal run in CentralServerFixture.OnOwnThread, signed in as the
 * server in a context not yet checked. The database is shared across tests, so each test adds its
 * own rows under new Guid ids.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

using Csla;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleCentralServer.DataAccessLayer;
using TelneLor.Server.RoleCentralServer.DataAccessLayer.LicensedSession;
using TelneLor.Server.RoleCentralServer.Executive;
using TelneLor.Server.RoleCentralServer.Executive.LongPollManagement;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.LongPollManagement;
using Xunit;

namespace TelneLor.Server.RoleCentralServer.Tests
{
    /// <summary>
    /// The role's background jobs, each taken from the running role (ServiceProvider) or made as
    /// the role makes it.
    /// </summary>
    [Collection("Central Server")]
    public class JobTests
    {
        /// <summary>
        /// Folder is the temporary data directory, which is also where CENTRALSERVER_TESTS points.
        /// Role is the running Central Server role.
        /// </summary>
        private readonly CentralServerFixture fixture;

        /// <summary>
        /// xUnit injects the collection's single fixture, so the role started once serves every
        /// test in this class.
        /// </summary>
        public JobTests(CentralServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Inserts the source row directly through ISyncSourceDAL, then loads it as a business
        /// object. The 6 among the arguments is the period that the relative-schedule check below
        /// expects to be six hours.
        /// </summary>
        private static SyncSource AddSource(string name, DateTime nextSync, SyncSource.SyncScheduleType schedule, SyncSource.SourceActions action, int port = 389)
        {
            var id = Guid.NewGuid();
            var dal = ServiceProvider.GetOrRegisterObject<ISyncSourceDAL, SyncSourceDAL>();
            Assert.True(dal.Create(id, name, "localhost", port, 0, StringHelpers.EncryptToBytes("cn=admin,dc=example,dc=test"), StringHelpers.EncryptToBytes("secret"),
                5, "dc=example,dc=test", nextSync, (int)schedule, 0, 0, 6, (int)action));
            // The load goes through the data portal, so it runs signed in as the server on a
            // thread of its own.
            return CentralServerFixture.OnOwnThread(() => SyncSource.GetSourceByID(id));
        }

        /// <summary>
        /// Reads a non-public instance field of the object's runtime type by name. A wrong name
        /// makes GetField return null, so GetValue throws NullReferenceException.
        /// </summary>
        private static T Private<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void SyncScheduler_takes_deletions_then_manual_syncs_then_the_earliest_due_source()
        {
            // This is the scheduler registered in ServiceProvider, not a new one, so it works on
            // the same database as the running role.
            var scheduler = ServiceProvider.Instance.GetService<SyncScheduler>();
            var now = DateTime.UtcNow;
            var soon = AddSource("soon", now.AddMinutes(20), SyncSource.SyncScheduleType.Relative, SyncSource.SourceActions.None);
            var later = AddSource("later", now.AddMinutes(50), SyncSource.SyncScheduleType.Relative, SyncSource.SourceActions.None);
            var off = AddSource("off", now.AddHours(-1), SyncSource.SyncScheduleType.NotSynchronize, SyncSource.SourceActions.None);
            TimeSpan? wait;

            // Nothing is due, so no source is taken and wait runs until the earliest scheduled
            // source. Here that is "soon" at 20 minutes, less the time spent since now was read,
            // hence the 19–20 minute range. "off" is ignored although it is an hour overdue,
            // because its schedule is NotSynchronize.
            Assert.False(scheduler.TrySyncRegular(new[] { later, off, soon }, out wait));
            Assert.InRange(wait.Value, TimeSpan.FromMinutes(19), TimeSpan.FromMinutes(20));
            // A list holding only an unscheduled source leaves nothing to wait for, so wait is
            // null rather than zero.
            Assert.False(scheduler.TrySyncRegular(new[] { off }, out wait));
            Assert.Null(wait);
            // Neither source carries a delete or manual-sync mark, so both passes return false
            // without touching the data portal.
            Assert.False(scheduler.TryDeleteSource(new[] { soon, later }));
            Assert.False(scheduler.TrySyncManually(new[] { soon, later }));

            // A relative schedule plans the next run one period (hours) on.
            Assert.Equal(now.AddHours(6), SyncSource.PlanNextSyncDateTime(soon, now));

            // A source marked for a manual sync is taken (true) even though the licence check then
            // refuses the work. A deletion that the licence check refuses is not (false), so the
            // loop goes on to its other work and its wait: the source stays, still marked.
            var doomed = AddSource("doomed", now, SyncSource.SyncScheduleType.Relative, SyncSource.SourceActions.MarkForDelete);
            // Due now and marked for a manual sync; "doomed" beside it is marked for deletion.
            // "soon" is passed with each of them to show that the unmarked source is skipped.
            var manual = AddSource("manual", now, SyncSource.SyncScheduleType.Relative, SyncSource.SourceActions.MarkForManualSync);
            // Both passes reach the data portal, so each runs on its own thread to start from an
            // unchecked context.
            Assert.False(CentralServerFixture.OnOwnThread(() => scheduler.TryDeleteSource(new[] { soon, doomed })));
            Assert.True(CentralServerFixture.OnOwnThread(() => scheduler.TrySyncManually(new[] { soon, manual })));
            // Reading the Action column with raw SQL confirms that the refused deletion neither
            // removed the row nor cleared its mark.
            Assert.Equal((int)SyncSource.SourceActions.MarkForDelete, Convert.ToInt32(CentralServerFixture.Scalar("SELECT [Action] FROM [CentralServer_SyncSources] WHERE [ID] = @p0", doomed.ID)));

            // The manual run: refused at its first step, it is still finished: marks cleared,
            // status Error, and its log written.
            Assert.Equal(0, Convert.ToInt32(CentralServerFixture.Scalar("SELECT [Action] FROM [CentralServer_SyncSources] WHERE [ID] = @p0", manual.ID)));
            // Scalar returns the column's boxed value, so Convert.ToInt32 normalises it before
            // comparing with the enum's number.
            Assert.Equal((int)SyncSource.LastSyncStatusCode.Error, Convert.ToInt32(CentralServerFixture.Scalar("SELECT [LastSyncStatus] FROM [CentralServer_SyncSources] WHERE [ID] = @p0", manual.ID)));
            // Logs are named Sync.<source name>.<suffix>.xml under Folder/Sync. Single also
            // asserts that exactly one log was written for this source.
            var log = XDocument.Load(Directory.GetFiles(Path.Combine(fixture.Folder, "Sync"), "Sync.manual.*.xml").Single()).Root;
            // sync_status holds the status enum's name, not its number.
            Assert.Equal(SyncSource.LastSyncStatusCode.Error.ToString(), log.Element("information").Element("sync_status").Value);
            // The run logged at least one event even though its first step was refused.
            Assert.NotEmpty(log.Element("events").Elements("event"));
        }

        [Fact]
        public void XmlSyncLogger_writes_the_run_with_its_status_users_and_events()
        {
            var source = AddSource("Main", DateTime.UtcNow, SyncSource.SyncScheduleType.Relative, SyncSource.SourceActions.None);
            // License type 1; the logger writes it out as "MRC".
            var userId = CentralServerFixture.AddUser("logged", "secret", 1);
            var user = CentralServerFixture.OnOwnThread(() => LicensedUser.GetLicensedUser(userId, string.Empty));

            // The log goes under the Sync folder of CENTRALSERVER_TESTS and is named from the
            // source, as the assertions below check.
            var logger = XmlSyncLogger.CreateLogger(source);
            logger.LogUser(XmlSyncLogger.UserType.Added, user);
            // A single Warn event and no errors: the run's status becomes Warning and WarnCount
            // becomes 1.
            logger.LogEvent(XmlSyncLogger.EventType.Warn, 23, "group not found");
            // The file is read only after Close, which writes the final message into sync_message.
            logger.Close("finished");

            Assert.Equal(Path.Combine(fixture.Folder, "Sync"), Path.GetDirectoryName(logger.Filename));
            Assert.StartsWith("Sync.Main.", Path.GetFileName(logger.Filename));
            var root = XDocument.Load(logger.Filename).Root;
            // One warning and no error yield Warning, not Success or Error.
            Assert.Equal(SyncSource.LastSyncStatusCode.Warning.ToString(), root.Element("information").Element("sync_status").Value);
            Assert.Equal("finished", root.Element("information").Element("sync_message").Value);
            Assert.Equal("logged", root.Element("users").Element("user").Element("login").Value);
            Assert.Equal("MRC", root.Element("users").Element("user").Element("license").Value);
            Assert.Equal("23", root.Element("events").Element("event").Element("code").Value);
            Assert.Equal(1, logger.WarnCount);
        }

        [Fact]
        public void XmlSyncLogger_whose_directory_cannot_be_made_still_takes_the_run_users_and_events()
        {
            var source = AddSource("NoFolder", DateTime.UtcNow, SyncSource.SyncScheduleType.Relative, SyncSource.SourceActions.None);
            var userId = CentralServerFixture.AddUser("unlogged", "secret", 1);
            var user = CentralServerFixture.OnOwnThread(() => LicensedUser.GetLicensedUser(userId, string.Empty));
            // The logs directory (%CENTRALSERVER_TESTS%/Sync) lies below a file, so it cannot be made.
            string file = Path.Combine(fixture.Folder, "file");
            // An empty file, so the Sync path set below it cannot be created as a directory.
            File.WriteAllText(file, string.Empty);
            Environment.SetEnvironmentVariable("CENTRALSERVER_TESTS", file);
            XmlSyncLogger logger;
            // The finally restores the variable even if CreateLogger throws, so later tests that
            // share the fixture still log into Folder/Sync.
            try
            {
                // CreateLogger must not throw here, although its directory cannot be made.
                logger = XmlSyncLogger.CreateLogger(source);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CENTRALSERVER_TESTS", fixture.Folder);
            }

            // Without a file the logger still records the user and the event in memory.
            logger.LogUser(XmlSyncLogger.UserType.Added, user);
            logger.LogEvent(XmlSyncLogger.EventType.Error, 5, "server down");
            logger.Close("finished");

            // The one Error event is counted: ErrorCount 1, although no log file exists.
            Assert.Equal(1, logger.ErrorCount);
        }

        [Fact]
        public void Session_manager_clears_the_sessions_of_unlicensed_types_and_its_expiry_pass_ends_at_the_licence()
        {
            // License type 0. No sid is given, so the user is stored with a password hash and
            // salt.
            var userId = CentralServerFixture.AddUser("sessions", "secret", 0);
            var sessions = ServiceProvider.GetOrRegisterObject<ILicensedSessionDAL, LicensedSessionDAL>();
            Func<Guid> addSession = () =>
            {
                var ticket = Guid.NewGuid();
                // Each session is a DRS console whose two timestamps are set 10 hours back, older
                // than the 5-hour default.
                sessions.Insert(ticket, (int)LicensedSession.EConsoleType.DRS, userId, "pc", new byte[] { 1 }, DateTime.UtcNow.AddHours(-10), DateTime.UtcNow.AddHours(-10));
                return ticket;
            };
            // Counts rows for one ticket: 1 while the session exists, 0 once it is released.
            Func<Guid, int> count = ticket => Convert.ToInt32(CentralServerFixture.Scalar("SELECT COUNT(*) FROM [CentralServer_LicensedSessions] WHERE [Ticket] = @p0", ticket));
            var manager = ServiceProvider.Instance.GetService<LicensedSessionManager>();

            // The expiry pass (its context checked by its first call, the expiration setting)
            // releases sessions not refreshed within the set hours (5 by default).
            var stale = addSession();
            var fresh = addSession();
            // Moving the last refresh of "fresh" to one hour ago keeps it inside 5 hours, so only
            // "stale", at 10 hours, is released.
            CentralServerFixture.Execute("UPDATE [CentralServer_LicensedSessions] SET [LastRefresh] = @p0 WHERE [Ticket] = @p1", DateTime.UtcNow.AddHours(-1), fresh);
            // ForceOnce runs a single expiry pass on a server-signed thread, not waiting for the
            // manager's own schedule.
            CentralServerFixture.OnOwnThread(manager.ForceOnce);
            Assert.Equal(0, count(stale));
            Assert.Equal(1, count(fresh));

            // The licensing callback: with no licence for DRS or MRC every console's session goes.
            CentralServerFixture.OnOwnThread(manager.ClearUnlicensedSessions);
            // "fresh" survived the expiry pass, so its removal here comes from
            // ClearUnlicensedSessions alone.
            Assert.Equal(0, count(fresh));
        }

        [Fact]
        public void Cleanup_passes_for_remote_hosts_and_directory_users_end_at_the_licence_check()
        {
            var agents = ServiceProvider.GetOrRegisterObject<IUnattendedAgentDAL, UnattendedAgentDAL>();
            var oldAgent = Guid.NewGuid();
            // An approved agent last seen 200 days ago.
            agents.Create(oldAgent, "old-host", (int)UnattendedAgent.AgentStatus.Approved);
            agents.SetLastSeenDate(oldAgent, DateTime.UtcNow.AddDays(-200));
            var users = ServiceProvider.GetOrRegisterObject<ILicensedUserDAL, LicensedUserDAL>();
            // A user with a sid, so AddUser stores no hash or salt. It is then marked deleted and
            // backdated 40 days.
            var goneUser = CentralServerFixture.AddUser("gone-long-ago", "x", 0, "S-1-5-21-1");
            Assert.True(users.MarkAsDeleted(goneUser));
            CentralServerFixture.Execute("UPDATE [CentralServer_LicensedUsers] SET [MarkedAsDeletedDate] = @p0 WHERE [ID] = @p1", DateTime.UtcNow.AddDays(-40), goneUser);

            // Each pass reads a licensed list first (agents, users): refused, nothing is hidden or deleted.
            var hostsCleanUp = Private<object>(fixture.Role, "remoteHostsCleanUpManager");
            // The field is typed object, so ForceOne is invoked by reflection. Invoke wraps the
            // failure in TargetInvocationException, and GetBaseException gets back to the
            // LicenseNotFoundException.
            var error = Assert.ThrowsAny<Exception>(() => CentralServerFixture.OnOwnThread(() => hostsCleanUp.GetType().GetMethod("ForceOne").Invoke(hostsCleanUp, null)));
            Assert.IsType<LicenseNotFoundException>(error.GetBaseException());
            // No agent row was marked deleted, so the refused pass changed nothing.
            Assert.Equal(0, Convert.ToInt32(CentralServerFixture.Scalar("SELECT COUNT(*) FROM [CentralServer_UnattendedAgents] WHERE [ID] = @p0 AND [MarkedAsDeleted] = 1", oldAgent)));

            // Unlike the hosts pass, this call does not throw out to the caller.
            CentralServerFixture.OnOwnThread(ServiceProvider.Instance.GetService<ADUsersCleanUpManager>().ForceOne);
            // The user is still present and still marked, not removed.
            Assert.Equal(1, Convert.ToInt32(CentralServerFixture.Scalar("SELECT COUNT(*) FROM [CentralServer_LicensedUsers] WHERE [ID] = @p0 AND [MarkedAsDeleted] = 1", goneUser)));
        }

        [Fact]
        public void LongPollChannel_stopped_during_a_poll_raises_InitialConnect_again_on_its_next_start()
        {
            // The role's own long-poll channel, read from its private field.
            var channel = Private<LongPollChannel>(fixture.Role, "longPoll");
            // Waits up to 30 seconds for the channel's private flag showing that its first
            // connection was made.
            Assert.True(SpinWait.SpinUntil(() => Private<bool>(channel, "firstConnection"), TimeSpan.FromSeconds(30)));
            // The first connection's InitialConnect is raised; the next poll waits at the proxy end.
            Thread.Sleep(1000);
            // The handler counts with Interlocked, since the channel raises the static
            // InitialConnect from its own thread.
            int connects = 0;
            Action counted = () => Interlocked.Increment(ref connects);
            LongPollChannel.InitialConnect += counted;
            try
            {
                // The waiting poll returns, with no message, before the loop ends.
                channel.Stop();
                // Gives the stopped loop time to finish before the count is read.
                Thread.Sleep(1000);
                // The count is taken before Start, so connects raised while stopping are kept
                // apart from those after the restart.
                int connectsWhileStopping = connects;
                channel.Start();

                // Stopping raises no InitialConnect; only the next start does, exactly once within
                // 15 seconds.
                Assert.Equal(0, connectsWhileStopping);
                Assert.True(SpinWait.SpinUntil(() => connects == 1, TimeSpan.FromSeconds(15)));
            }
            finally
            {
                // InitialConnect is static, so the handler is removed here; otherwise it would
                // outlive this test and keep counting.
                LongPollChannel.InitialConnect -= counted;
            }
        }

        [Fact]
        public void LongPollChannel_answers_the_proxy_agent_online_and_approval_messages()
        {
            // The Central Server's channel polls the proxy end, which delivers what the proxy sends.
            SpinWait.SpinUntil(() => !LongPoll.IsLongPollOffline, TimeSpan.FromSeconds(30));
            // Result blocks until the Central Server replies. The reply is the id of the agent row
            // it created.
            var agentId = LongPoll.SendMessageToCentralServer(new LongPoll.AgentOnlineProxyMessage { ComputerName = "agent-pc" }).Result;
            // The row carries the sent computer name, and it starts in Pending status.
            Assert.Equal("agent-pc", (string)CentralServerFixture.Scalar("SELECT [ComputerName] FROM [CentralServer_UnattendedAgents] WHERE [ID] = @p0", agentId));
            Assert.Equal((int)UnattendedAgent.AgentStatus.Pending, Convert.ToInt32(CentralServerFixture.Scalar("SELECT [Status] FROM [CentralServer_UnattendedAgents] WHERE [ID] = @p0", agentId)));

            // An approval ticket approves the agent once; the approval hands the agent's new
            // certificate to the proxy (whose handler the OTI Proxy role would register).
            LongPoll.ApproveAgentServerMessage toProxy = null;
            // Captures the message that the approval sends to the proxy, and sets its Result to
            // true as the proxy's handler would.
            LongPoll.RegisterExternalProxyHandler<LongPoll.ApproveAgentServerMessage>(message => { toProxy = message; message.Result = true; });
            // Creating and saving the ticket goes through the data portal, so it runs on a
            // server-signed thread.
            var ticket = CentralServerFixture.OnOwnThread(() => UnattendedAgentApprovalTicket.NewUnattendedAgentApprovalTicket().Save());
            var approval = new LongPoll.AgentApprovalMessage { TicketId = ticket.ID.ToString(), AgentId = agentId.ToString() };
            // The first use of the ticket approves the agent.
            Assert.True(LongPoll.SendMessageToCentralServer(approval).Result.IsApproved);
            Assert.Equal((int)UnattendedAgent.AgentStatus.Approved, Convert.ToInt32(CentralServerFixture.Scalar("SELECT [Status] FROM [CentralServer_UnattendedAgents] WHERE [ID] = @p0", agentId)));
            Assert.Equal(agentId.ToString("D"), toProxy.AgentId);
            // The certificate bytes load with an empty password, and their thumbprint matches the
            // one sent with them.
            Assert.Equal(toProxy.CertificateThumbprint, new System.Security.Cryptography.X509Certificates.X509Certificate2(toProxy.UniqueCertificate, string.Empty).Thumbprint);
            // The same ticket id and agent, sent again, are refused: a ticket approves only once.
            approval = new LongPoll.AgentApprovalMessage { TicketId = ticket.ID.ToString(), AgentId = agentId.ToString() };
            Assert.False(LongPoll.SendMessageToCentralServer(approval).Result.IsApproved);

            // The certificates the proxy needs come from the role's certificate authority.
            var certificates = LongPoll.SendMessageToCentralServer(new LongPoll.CertificateSyncProxyMessage { ProxyHostname = "proxy.example.test" }).Result;
            // Gets the role's root CA certificate, which is the same root the certificate sync
            // above used.
            var root = CentralServerFixture.OnOwnThread(() => UnattendedCertificateManager.GetOrCreateRootCACertificate());
            // The root's certificate is compared by raw DER bytes, not by thumbprint.
            Assert.Equal(new System.Security.Cryptography.X509Certificates.X509Certificate2(root.CertificateBytes).GetRawCertData(),
                certificates.CARootPublicCertificate);
            Assert.NotEmpty(certificates.MasterCertificate);

            // The settings the proxy asks for.
            var settings = LongPoll.SendMessageToCentralServer(new LongPoll.GetCsSettingsProxyMessage()).Result;
            // Only checks that a settings reply arrived.
            Assert.NotNull(settings);
        }
    }
}
