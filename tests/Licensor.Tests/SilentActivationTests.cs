using System;
using System.Linq;

using Xunit;

namespace ValteMex.TelneLor.Licensor.Tests
{
    /// <summary>
    /// "/silent" runs of the licensor's Main: the switches are parsed into the activation request
    /// sent to the licence server, which refuses it, and the refusal is written to the log.
    /// </summary>
    public class SilentActivationTests
    {
        private const string NotActivated = "Silent license activation failed. ";

        private static void RunLicensor(params string[] args)
        {
            typeof(LicenseInfo).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        /// <summary>
        /// Runs the licensor and returns the log lines it wrote.
        /// </summary>
        private static string[] RunLicensorAndReadLog(params string[] args)
        {
            var log = new LogTail();
            RunLicensor(args);
            return log.ReadNewLines();
        }

        [Theory]
        // Every switch reaches the request: key, product, proxy address and port.
        [InlineData(new[] { "/silent", "/product=DMG", "/key=KEY-1", "/e=someone@example.invalid", "/fn=First", "/ln=Last", "/phn=555",
                "/pa=proxy.example.invalid", "/pprt=8080", "/pu=DOMAIN\\user", "/ppsw=secret", "/aa=2" },
            "The licence server (through proxy proxy.example.invalid:8080) refused to activate product 'DMG' ")]
        [InlineData(new[] { "/silent", "/product=DRSC", "/key=KEY-2" },
            "The licence server refused to activate product 'DRSC' ")]
        [InlineData(new[] { "/product=DMRCC", "/key=KEY-3", "/silent", "/foc" },
            "The licence server refused to activate product 'DMRCC' ")]
        // "0" counts as not given: no key, no proxy.
        [InlineData(new[] { "/silent", "/product=DMG", "/key=0" },
            "No activation key has been entered.")]
        [InlineData(new[] { "/silent", "/product=DMG", "/key=KEY-4", "/pa=0", "/pprt=8080" },
            "The licence server refused to activate product 'DMG' ")]
        // A switch with nothing after "=" keeps its empty default.
        [InlineData(new[] { "/silent", "/product=DMG", "/key=" },
            "No activation key has been entered.")]
        // A repeated switch keeps its last value.
        [InlineData(new[] { "/silent", "/product=DMG", "/product=DRSC", "/key=KEY-5", "/pa=first.invalid", "/pa=second.invalid", "/pprt=1", "/pprt=2" },
            "The licence server (through proxy second.invalid:2) refused to activate product 'DRSC' ")]
        [InlineData(new[] { "/silent", "/product=DMG", "/key=KEY-6", "/key=0" },
            "No activation key has been entered.")]
        // The amount to activate is passed on as a number.
        [InlineData(new[] { "/silent", "/product=DMG", "/key=KEY-7", "/aa=-1" },
            "The amount to activate cannot be negative.")]
        public void SilentActivation_SendsTheSwitchesAndLogsTheRefusal(string[] args, string refusal)
        {
            string[] lines = RunLicensorAndReadLog(args);

            string[] failures = lines.Where(line => line.Contains(NotActivated)).ToArray();
            Assert.Single(failures);
            string message = failures[0].Substring(failures[0].IndexOf(NotActivated, StringComparison.Ordinal) + NotActivated.Length);
            Assert.StartsWith(refusal, message);
            Assert.DoesNotContain(lines, line => line.Contains("activation succeeded"));
        }

        [Theory]
        [InlineData("/silent", "/e=someone@example.invalid", "/pa=proxy.example.invalid")]
        [InlineData("/silent", "/key=0")]
        public void SilentActivation_WithoutProduct_TriesEachProductInTurn(params string[] args)
        {
            string[] lines = RunLicensorAndReadLog(args);

            // No key was given, so each of the three products is refused for that.
            string[] failures = lines.Where(line => line.Contains(NotActivated)).ToArray();
            Assert.Equal(3, failures.Length);
            Assert.All(failures, line => Assert.Contains("No activation key has been entered.", line));
        }

        [Fact]
        public void SilentActivation_KeyWithoutProduct_IsRefusedBeforeAnyActivation()
        {
            string[] lines = RunLicensorAndReadLog("/silent", "/key=KEY-8", "/e=someone@example.invalid");

            Assert.Contains(lines, line => line.Contains("You have entered a key without specifying product"));
            Assert.DoesNotContain(lines, line => line.Contains(NotActivated));
        }
    }
}
