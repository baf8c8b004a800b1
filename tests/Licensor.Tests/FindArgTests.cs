/*
 * Reaches the licensor Program's private static FindArg by reflection and checks the index it
 * returns. Per the cases, a match ignores case and surrounding spaces, needs exactly one leading
 * dash or slash, and returns the first matching position. Anything else gives -1, including a bare
 * dash or slash for an empty name and an empty array.
 */
using System.Reflection;

using Xunit;

namespace ValteMex.TelneLor.Licensor.Tests
{
    /// <summary>
    /// Program.FindArg picks the "-configwizard" start switch out of the command line.
    /// </summary>
    public class FindArgTests
    {
        private static int FindArg(string[] args, string name)
        {
            // Program is found by its full name in the assembly that holds LicenseInfo.
            MethodInfo findArg = typeof(LicenseInfo).Assembly.GetType("ValteMex.TelneLor.Licensor.Program")
                .GetMethod("FindArg", BindingFlags.NonPublic | BindingFlags.Static);
            return (int)findArg.Invoke(null, new object[] { args, name });
        }

        [Theory]
        [InlineData(new[] { "/foc", "-ConfigWizard" }, "configwizard", 1)]
        [InlineData(new[] { "/CONFIGWIZARD" }, "configwizard", 0)]
        [InlineData(new[] { "  -configwizard  " }, "configwizard", 0)]
        [InlineData(new[] { "-configwizard", "/configwizard" }, "configwizard", 0)]
        [InlineData(new[] { "/silent", "/foc" }, "configwizard", -1)]
        [InlineData(new[] { "/configwizard=1" }, "configwizard", -1)]
        [InlineData(new[] { "configwizard" }, "configwizard", -1)]
        [InlineData(new[] { "--configwizard" }, "configwizard", -1)]
        [InlineData(new[] { "-", "/", " - " }, "", -1)]
        [InlineData(new string[0], "configwizard", -1)]
        public void FindArg_ReturnsPositionOfFirstDashOrSlashSwitch(string[] args, string name, int expected)
        {
            Assert.Equal(expected, FindArg(args, name));
        }
    }
}
