using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Csla;
using TelneLor.Server.Common;
using TelneLor.Server.Common.HostListDto;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists;
using Xunit;

namespace TelneLor.Server.RoleCentralServer.Tests
{
    /// <summary>
    /// The role's business objects as the data portal serves them to the console (the calls run
    /// in this process, through the server's licence check, as the server portal runs them).
    /// </summary>
    [Collection("Central Server")]
    public class BusinessObjectTests
    {
        /// <summary>
        /// The fixture is asked for so that the role is set up before these tests run. Nothing here
        /// uses it directly.
        /// </summary>
        public BusinessObjectTests(CentralServerFixture fixture)
        {
        }

        private static T Request<T>(Func<T> call)
        {
            return CentralServerFixture.OnOwnThread(call);
        }

        [Fact]
        public void Licensed_objects_end_at_the_licence_check_and_the_licence_reports_none_found()
        {
            var id = Guid.NewGuid();
            // Every one of these calls must end in LicenseNotFoundException when there is no
            // licence.
            var refused = new Dictionary<string, Action>
            {
                { "licensed users", () => LicensedUserList.GetLicensedUsers() },
                { "new user", () => LicensedUser.NewLicensedUser("new", "New", "secret", false, LicensedUser.UserLicenseType.DRS, string.Empty).Save() },
                { "host lists", () => HostList.GetGlobalRoot() },
                { "host entries", () => HostEntry.GetHostEntry(id) },
                { "host import", () => HostList.ImportHostListWithCompression(ZipHelper.Encode("Host\nserver-1\n"), FileFormatEnum.csv, id) },
                { "licensed sessions", () => LicensedSessionList.GetLicensedSessions() },
                { "licensed session", () => LicensedSession.GetLicensedSession(id) },
                { "sync sources", () => SyncSourceList.GetSyncSources() },
                { "sync groups", () => SyncGroupList.GetSyncGroupsBySourceId(id) },
                { "unattended agents", () => UnattendedAgentList.GetUnattendedAgentsByFilterAsDto() },
                { "summary", () => Summary.GetSummary() },
                { "IPv6 switch", () => ServerInformation.EnableIpv6() },
            };
            // Each call is a request of its own, as the console's calls reach the server.
            var passed = new List<string>();
            foreach (var call in refused)
            {
                try
                {
                    // A call that returns normally got past the licence check, so it is recorded
                    // as a failure.
                    CentralServerFixture.OnOwnThread(call.Value);
                    passed.Add(call.Key);
                }
                catch (Exception error)
                {
                    // GetBaseException unwraps the portal's wrappers. Any other error is kept with
                    // its message so the report shows which call failed and why.
                    if (!(error.GetBaseException() is LicenseNotFoundException))
                    {
                        passed.Add(call.Key + ": " + error.GetBaseException().Message);
                    }
                }
            }
            // Results are gathered first, so one run lists every call that was not refused.
            Assert.Empty(passed);

            // Reading the licence, the role and the server state is allowed; the licence the
            // stand-in gives is none.
            var license = Request(() => License.GetLicense());
            // With no licence there is no DRS licence information, and both statuses are
            // LicenseNotFound.
            Assert.Null(license.LicenseInformationDRS);
            Assert.Equal(LicenseStatus.LicenseNotFound, license.LicenseStatusDRS);
            Assert.Equal(LicenseStatus.LicenseNotFound, license.LicenseStatusMRC);
            Assert.True(Request(() => Role.GetRole()).Enabled);
            Assert.True(Request(() => ServerInformation.GetServerInformation()).IsRunning);
        }

        [Fact]
        public void Unlicensed_objects_serve_agents_approval_tickets_certificates_and_files()
        {
            // Agents, approval tickets, certificates and file transfers work without a licence.
            var agent = Request(() => UnattendedAgent.NewUnattendedAgent("helpdesk-pc", false, UnattendedAgent.AgentStatus.Pending).Save());
            Assert.Equal(1, Request(() => UnattendedAgentList.CountUnattendedAgentsByStatus(UnattendedAgent.AgentStatus.Pending)));
            Assert.True(Request(() => UnattendedAgent.ApproveAgent(agent.ID)));
            Assert.Equal(UnattendedAgent.AgentStatus.Approved, Request(() => UnattendedAgent.GetUnattendedAgentId(agent.ID)).Status);

            var ticket = Request(() => UnattendedAgentApprovalTicket.NewUnattendedAgentApprovalTicket().Save());
            Assert.NotNull(Request(() => UnattendedAgentApprovalTicket.GetUnattendedAgentApprovalTickedById(ticket.ID)));
            // Request needs a result, so the void delete returns 0.
            Request(() => { UnattendedAgentApprovalTicket.DeleteUnattendedAgentApprovalTicketById(ticket.ID); return 0; });
            // A deleted ticket's lookup gives null rather than throwing.
            Assert.Null(Request(() => UnattendedAgentApprovalTicket.GetUnattendedAgentApprovalTickedById(ticket.ID)));

            // The root authority the role made at its start signs the install certificate.
            var root = new System.Security.Cryptography.X509Certificates.X509Certificate2(Request(() => UnattendedCertificateManager.GetOrCreateRootCACertificate()).CertificateBytes);
            var install = new System.Security.Cryptography.X509Certificates.X509Certificate2(Request(() => UnattendedCertificateManager.GetOrCreateInstallCertificate("install.example.test")).CertificateBytes);
            // The install certificate's issuer must be the root authority's subject.
            Assert.Equal(root.Subject, install.Issuer);

            // Files of the allowed kinds are handed over with their checksum.
            var log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
            // The program file shares the log's name, so only the extension differs.
            var program = Path.ChangeExtension(log, ".exe");
            File.WriteAllText(log, "sync log");
            File.WriteAllText(program, "program");
            try
            {
                var download = Request(() => FileTransfer.Download(log));
                Assert.True(download.IsStateOK);
                // 32 characters is the hex form of a 16-byte MD5 digest.
                Assert.Equal(32, download.MD5ChecksumString.Length);
                Assert.Equal(FileTransfer.ResponseState.FileExtensionNotAllowed, Request(() => FileTransfer.Download(program)).State);
                Assert.Equal(FileTransfer.ResponseState.FileNotFound, Request(() => FileTransfer.Download(log + ".txt")).State);
            }
            finally
            {
                // The files are removed even when an assertion fails.
                File.Delete(log);
                File.Delete(program);
            }
        }

        [Fact]
        public void Host_list_files_are_read_from_csv_xml_and_json()
        {
            var parser = new ImportHostListsFileParser();
            Func<string, FileFormatEnum, HostListDto> parse = (text, format) =>
                XmlHelper<HostListDto>.Deserialize(parser.Parse(Encoding.UTF8.GetBytes(text), format));

            // The header row is skipped and quotes are stripped. "bad host!" is left out, and an
            // empty IP is allowed.
            var csv = parse("Host,IP,Name\nserver-1,10.0.0.1,First\n\"server-2\",,Second\nbad host!,,\n", FileFormatEnum.csv);
            Assert.Equal(new[] { "server-1", "server-2" }, csv.Hosts.ConvertAll(h => h.HostName));
            Assert.Equal("10.0.0.1", csv.Hosts[0].IpAddress);
            Assert.Equal("Second", csv.Hosts[1].DisplayName);

            var xml = parse(XmlHelper<HostListDto>.Serialize(new HostListDto { Hosts = new List<HostDto> { new HostDto { HostName = "xml-host", DisplayName = "X" } }, Subfolders = new List<SubfolderDto>() }), FileFormatEnum.xml);
            Assert.Equal("xml-host", xml.Hosts[0].HostName);

            // nodeType 1 is a folder and 2 is a host. The host's parentId of "1" puts it into the
            // Branch folder.
            var json = parse("[{\"nId\":\"1\",\"nodeType\":\"1\",\"remoteHost\":\"Branch\"},{\"nId\":\"2\",\"parentId\":\"1\",\"nodeType\":\"2\",\"remoteHost\":\"json-host\",\"alias\":\"J\"}]", FileFormatEnum.dwhl);
            Assert.Equal("Branch", json.Subfolders[0].FolderName);
            Assert.Equal("json-host", json.Subfolders[0].HostList.Hosts[0].HostName);

            // The extension check ignores case, and unknown extensions give notSupported.
            Assert.Equal(FileFormatEnum.dwhl, ImportHostListsFileParser.ValidateFileFormat("list.DWHL"));
            Assert.Equal(FileFormatEnum.notSupported, ImportHostListsFileParser.ValidateFileFormat("list.txt"));
        }
    }
}
