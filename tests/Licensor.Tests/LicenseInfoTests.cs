/*
 * Calls LicenseInfo's static factories by name and checks each licence's product name and licence
 * version. The version must agree with the build's LicenseProductVersionsMap, and the remaining
 * fields must come from the assembly's version and fixed build data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using Xunit;

namespace ValteMex.TelneLor.Licensor.Tests
{
    /// <summary>
    /// The licence each product button and /product switch asks the licence server for.
    /// </summary>
    public class LicenseInfoTests
    {
        private static LicenseInfo GetLicense(string factory)
        {
            // GetMethod with only a name finds public methods, so each factory must be public,
            // static and parameterless.
            return (LicenseInfo)typeof(LicenseInfo).GetMethod(factory).Invoke(null, null);
        }

        [Theory]
        [InlineData("GetLicenseDRS", "DRSC", 11)]
        [InlineData("GetLicenseDMRC", "DMRCC", 11)]
        [InlineData("GetLicenseDMG", "DMG", 1)]
        public void ProductLicenseInfo_NamesProductVersionAndBuildOfTheLicensor(string factory, string productName, int licenseVersion)
        {
            LicenseInfo info = GetLicense(factory);

            Assert.Equal(productName, info.ProductName);
            Assert.Equal(licenseVersion, info.LicenseVersion);

            // The server checks each product against the same licence version.
            var serverLicenseVersions = (Dictionary<string, int>)typeof(LicenseInfo).Assembly.GetType("TelneLor.BuildInfo")
                .GetField("LicenseProductVersionsMap", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            Assert.Equal(serverLicenseVersions[productName], info.LicenseVersion);

            Version licensorVersion = typeof(LicenseInfo).Assembly.GetName().Version;
            Assert.Equal(licensorVersion, info.Version);
            Assert.Equal(string.Format("{0}.{1}b{2}", licensorVersion.Major, licensorVersion.Minor, licensorVersion.Revision), info.VersionDisplayString);
            Assert.Equal(0, info.ServicePack);
            Assert.Equal(string.Empty, info.ProductVersionSpecification);
            // RoundtripKind keeps the trailing Z as UTC, which the next assertion checks through
            // Kind.
            Assert.Equal(DateTime.Parse("2018-10-19T13:15:09.9274323Z", null, DateTimeStyles.RoundtripKind), info.BuildTime);
            Assert.Equal(DateTimeKind.Utc, info.BuildTime.Kind);
            Assert.Equal("ValteMex.LicenseAmount", info.CountFeatureName);
        }
    }
}
