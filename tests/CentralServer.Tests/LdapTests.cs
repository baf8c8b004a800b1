using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using TelneLor.Server.LDAP;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Xunit;

namespace TelneLor.Server.RoleCentralServer.Tests
{
    /// <summary>
    /// The directory the role reads (Active Directory at a customer) stood in for by Debian's
    /// slapd on a loopback port, with a small directory made here: a group and a user carrying
    /// the attributes the role's searches ask for (objectCategory, sAMAccountName, objectSid).
    /// What only Active Directory answers (the distinguishedName and canonicalName attributes,
    /// the chained member search, binary GUIDs) is not tried here.
    /// </summary>
    [Collection("Central Server")]
    public class LdapTests
    {
        private const string Suffix = "dc=example,dc=test";
        private const string Admin = "cn=admin," + Suffix;

        private static readonly string Schema = string.Join("\n",
            "attributetype ( 1.3.6.1.4.1.4203.666.11.1 NAME 'objectCategory' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 )",
            "attributetype ( 1.3.6.1.4.1.4203.666.11.2 NAME 'sAMAccountName' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 )",
            "attributetype ( 1.3.6.1.4.1.4203.666.11.3 NAME 'objectSid' EQUALITY octetStringMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.40 )",
            "objectclass ( 1.3.6.1.4.1.4203.666.12.1 NAME 'directoryObject' AUXILIARY MAY ( objectCategory $ sAMAccountName $ objectSid ) )",
            "objectclass ( 1.3.6.1.4.1.4203.666.12.2 NAME 'user' SUP inetOrgPerson STRUCTURAL )");

        private static readonly string Entries = string.Join("\n",
            "dn: " + Suffix, "objectClass: dcObject", "objectClass: organization", "o: Example", "dc: example", "",
            "dn: cn=Support," + Suffix, "objectClass: groupOfNames", "objectClass: directoryObject", "cn: Support", "description: Support staff",
            "objectCategory: Group", "objectSid:: AQUAAAAAAAUVAAAAAQAAAAIAAAADAAAAAQEAAA==", "member: cn=Alice," + Suffix, "",
            "dn: cn=Alice," + Suffix, "objectClass: user", "objectClass: directoryObject", "cn: Alice", "sn: Smith",
            "sAMAccountName: alice", "objectCategory: Person", "objectSid:: AQUAAAAAAAUVAAAAAQAAAAIAAAADAAAAAgEAAA==", "");

        private readonly CentralServerFixture fixture;

        public LdapTests(CentralServerFixture fixture)
        {
            this.fixture = fixture;
        }

        private static void Run(string program, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, program + ": " + error);
            }
        }

        [Fact]
        public void Group_browsing_and_the_LDAP_provider_read_the_directory()
        {
            string folder = Path.Combine(fixture.Folder, "slapd");
            Directory.CreateDirectory(Path.Combine(folder, "db"));
            File.WriteAllText(Path.Combine(folder, "directory.schema"), Schema + "\n");
            File.WriteAllText(Path.Combine(folder, "entries.ldif"), Entries);
            File.WriteAllText(Path.Combine(folder, "slapd.conf"), string.Join("\n",
                "include /etc/ldap/schema/core.schema", "include /etc/ldap/schema/cosine.schema", "include /etc/ldap/schema/inetorgperson.schema",
                "include " + Path.Combine(folder, "directory.schema"), "pidfile " + Path.Combine(folder, "slapd.pid"),
                "modulepath /usr/lib/ldap", "moduleload back_mdb", "database mdb", "suffix \"" + Suffix + "\"",
                "rootdn \"" + Admin + "\"", "rootpw secret", "directory " + Path.Combine(folder, "db"), ""));

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = string.Format("ldap://127.0.0.1:{0}/", port);

            // slapd forks into the background; the process to end is the one its pid file names.
            Run("/usr/sbin/slapd", string.Format("-f {0} -h {1}", Path.Combine(folder, "slapd.conf"), url));
            try
            {
                Run("/usr/bin/ldapadd", string.Format("-x -D {0} -w secret -H {1} -f {2}", Admin, url, Path.Combine(folder, "entries.ldif")));
                var connection = new LdapConnectionInfo { Host = "127.0.0.1", Port = (ushort)port, BaseDN = Suffix, Username = Admin, Password = "secret" };

                // Mono's System.DirectoryServices has no DirectoryEntry.NativeObject, which the
                // provider's Connect reads to force the bind (System.DirectoryServices.Protocols,
                // the other driver, is not implemented in Mono at all): Connect ends there, and so
                // does the console's group browsing, which connects first.
                Assert.Equal(LdapRequest.ResponseState.InternalError, CentralServerFixture.OnOwnThread(() => LdapRequest.GetAllGroups(connection).WaitForResult()).State);

                // Past that bind the provider's own searches and mappings run against the directory.
                // (Mono's searcher hands binary values over as text, so the SIDs here keep to bytes
                // below 0x80, which survive that.)
                using (var provider = new LDAPProvider(connection.ToILDAPSource()))
                {
                    Assert.Throws<NotImplementedException>(() => provider.Connect());
                    var group = provider.GetGroups().Single();
                    Assert.Equal("Support staff", group.Description);
                    Assert.Equal("S-1-5-21-1-2-3-257", group.SID);
                    var user = provider.GetUsers().Single();
                    Assert.Equal("alice", user.SAMAccountName);
                    Assert.Equal("S-1-5-21-1-2-3-258", user.SID);
                }
            }
            finally
            {
                string pidFile = Path.Combine(folder, "slapd.pid");
                if (File.Exists(pidFile))
                {
                    var slapd = Process.GetProcessById(int.Parse(File.ReadAllText(pidFile).Trim()));
                    slapd.Kill();
                    slapd.WaitForExit(5000);
                }
            }
        }
    }
}
