/*
 * Checks how the port forwarding configuration and the IPv6 helper turn calls into netsh command
 * lines, and how they turn netsh's output and exit code into results. Each class shares one
 * NetshFixture: Prepare sets the output and exit code that the following runs see, and Calls holds
 * the argument line of each run, which the tests compare exactly. The IPv6 tests reach two
 * non-public static methods through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelneLor.Server.Common.PortForwarding;
using Xunit;

namespace TelneLor.Server.Common.Tests
{
    public class PortForwardConfigurationTests : IClassFixture<NetshFixture>
    {
        private readonly NetshFixture netsh;
        private readonly PortForwardConfiguration configuration = new PortForwardConfiguration();

        public PortForwardConfigurationTests(NetshFixture netsh)
        {
            this.netsh = netsh;
            // xUnit builds a new instance for each test while the fixture stays shared, so this
            // runs before every test and gives it a successful run by default. Each test then
            // expects Calls to hold only its own runs.
            netsh.Prepare("Ok.", 0);
        }

        /// <summary>
        /// Three items are read as listen port, connect address and connect port. Four items put a
        /// listen address first. An item past the fourth, such as "extra", leaves no trace in the
        /// command line.
        /// </summary>
        [Theory]
        [InlineData(new[] { "6133", "127.0.0.2", "6134" }, "interface portproxy add v4tov4 listenport=6133 connectaddress=127.0.0.2 connectport=6134")]
        [InlineData(new[] { "127.0.0.1", "6133", "127.0.0.2", "6134", "extra" }, "interface portproxy add v4tov4 listenaddress=127.0.0.1 listenport=6133 connectaddress=127.0.0.2 connectport=6134")]
        public void AddPortForwarding_SendsTheArgumentsInTheirOrder(string[] args, string expected)
        {
            Assert.True(configuration.AddPortForwarding(args));
            Assert.Equal(new[] { expected }, netsh.Calls);
        }

        [Fact]
        public void AddPortForwarding_WithFewerThanThreeItems_Throws()
        {
            Assert.Throws<ArgumentException>(() => configuration.AddPortForwarding("6133", "127.0.0.2"));
        }

        [Theory]
        [InlineData("61 33")]
        [InlineData("6133\"")]
        public void UnsafeArgument_IsRefusedWithoutRunningNetsh(string port)
        {
            // A port holding a space or a double quote makes both the add and the remove return
            // false before any netsh run, as the empty Calls below show.
            Assert.False(configuration.AddPortForwarding(port, "127.0.0.2", "6134"));
            Assert.False(configuration.RemovePortForwarding(port));
            Assert.Empty(netsh.Calls);
        }

        [Fact]
        public void RemoveCommands_SucceedOnlyOnExitCodeZero()
        {
            Assert.True(configuration.RemovePortForwarding("6133"));
            Assert.True(configuration.RemoveAllPortForwarding());
            Assert.Equal(new[] { "interface portproxy delete v4tov4 listenport=6133", "interface portproxy reset" }, netsh.Calls);
            // With exit code 1 the same output counts as a failure: the remove gives false, and
            // reading the table gives null rather than a list.
            netsh.Prepare("Ok.", 1);
            Assert.False(configuration.RemovePortForwarding("6133"));
            Assert.Null(configuration.GetCurrentPortForwarding());
        }

        [Fact]
        public void GetCurrentPortForwarding_ParsesTheNetshTable()
        {
            netsh.Prepare(
                "\nListen on ipv4:             Connect to ipv4:\n\n" +
                "Address         Port        Address         Port\n" +
                "--------------- ----------  --------------- ----------\n" +
                "*               6133        127.0.0.2       6134\n" +
                "127.0.0.1       8080        somehost        80\n" +
                "127.0.0.3       443         127.0.0.4       8443\n", 0);
            // The header and blank lines give no entries. Of the three rows only two come back:
            // the row whose connect address is a host name is left out, and the "*" listen address
            // is kept as written.
            List<PortForward> forwards = configuration.GetCurrentPortForwarding();
            Assert.Equal(new[] { "*|6133|127.0.0.2|6134", "127.0.0.3|443|127.0.0.4|8443" },
                forwards.Select(x => string.Join("|", x.ListenAddress, x.ListenPort, x.ConnectAddress, x.ConnectPort)));
            Assert.Equal(new[] { "interface portproxy show all" }, netsh.Calls);
        }
    }

    /// <summary>
    /// The public calls run netsh only on Windows versions below 6, so the check and the install
    /// are called directly.
    /// </summary>
    public class IpV6HelperTests : IClassFixture<NetshFixture>
    {
        private readonly NetshFixture netsh;

        public IpV6HelperTests(NetshFixture netsh)
        {
            this.netsh = netsh;
        }

        [Theory]
        [InlineData("PerformCheck", "Idx  Met   MTU   State  Name\n  1    50  1500  Connected  Loopback", 0, true)]
        [InlineData("PerformCheck", "ipv6 IS NOT INSTALLED.", 0, false)]
        [InlineData("PerformCheck", "Idx  Met", 1, false)]
        [InlineData("PerformInstallation", "Installing...\nOk.", 0, true)]
        [InlineData("PerformInstallation", "Ok.", 1, false)]
        [InlineData("PerformInstallation", "The requested operation requires elevation.", 0, false)]
        public void NetshOutputAndExitCode_GiveTheResult(string method, string output, int exitCode, bool expected)
        {
            netsh.Prepare(output, exitCode);
            // The methods are non-public and static, so they are found with NonPublic | Static and
            // invoked with a null target. Each takes the logger as its one argument.
            MethodInfo perform = typeof(IpV6Helper).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(expected, (bool)perform.Invoke(null, new object[] { new SWLogger() }));
            Assert.Single(netsh.Calls);
        }
    }
}
