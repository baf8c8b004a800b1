/*
 * Builds License objects with chosen DRS and MRC statuses and asks AnyTrue whether the console's
 * check cases hold for them. License offers no public way to set these statuses. LicenseWith
 * therefore creates one through its non-public constructor, and Load writes each status through
 * the base class's generic LoadProperty. Load finds the static property-info fields by name.
 */
using System;
using System.Linq;
using System.Reflection;
using TelneLor.Server.AdminConsole.RoleCentralServer.Licensing;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Xunit;

namespace TelneLor.Server.AdminConsole.Tests
{
    /// <summary>
    /// The console decides from the DRS and MRC licence states whether a Central Server user can
    /// be added, and which licence-exceeded reports to show.
    /// </summary>
    public class LicenceRulesTests
    {
        private static License LicenseWith(LicenseStatus drs, LicenseStatus mrc)
        {
            // Passing true lets Activator reach the non-public parameterless constructor, so an
            // empty License is made without any fetch.
            var license = (License)Activator.CreateInstance(typeof(License), true);
            Load(license, "LicenseStatusDRSProp", drs);
            Load(license, "LicenseStatusMRCProp", mrc);
            return license;
        }

        private static void Load(License license, string propertyField, LicenseStatus status)
        {
            // The property-info objects are static non-public fields of License, so GetValue is
            // called with null.
            var propertyInfo = typeof(License).GetField(propertyField, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Taking the first generic method definition skips any non-generic method of the same
            // name on the base type.
            var load = typeof(License).BaseType.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .First(m => m.Name == "LoadProperty" && m.IsGenericMethodDefinition);
            // Closing the definition over LicenseStatus gives a method that takes the status with
            // its own type.
            load.MakeGenericMethod(typeof(LicenseStatus)).Invoke(license, new[] { propertyInfo, status });
        }

        [Theory]
        [InlineData(LicenseStatus.UsersCountInLimit, LicenseStatus.UsersCountInLimit, false)]
        [InlineData(LicenseStatus.UsersCountInLimit, LicenseStatus.LicenseNotFound, false)]
        [InlineData(LicenseStatus.UsersCountAtMaximum, LicenseStatus.UsersCountInLimit, false)]
        [InlineData(LicenseStatus.LicenseNotFound, LicenseStatus.LicenseNotFound, true)]
        [InlineData(LicenseStatus.UsersCountAtMaximum, LicenseStatus.UsersCountExceeded, true)]
        [InlineData(LicenseStatus.LicenseNotFound, LicenseStatus.UsersCountAtMaximum, true)]
        public void AUserCannotBeAddedOnlyWhenNeitherLicenceHasAFreeSeat(LicenseStatus drs, LicenseStatus mrc, bool cannotAdd)
        {
            // A free seat on either licence is enough: DRS UsersCountInLimit allows adding even
            // with MRC LicenseNotFound, while AtMaximum with Exceeded, or NotFound with AtMaximum,
            // does not.
            Assert.Equal(cannotAdd, LicenseWith(drs, mrc).AnyTrue(LicenseHelper.CommonCheckCases.CannotAddUser));
        }

        [Theory]
        [InlineData(LicenseStatus.UsersCountExceeded, LicenseStatus.LicenseNotFound, true)]
        [InlineData(LicenseStatus.UsersCountInLimit, LicenseStatus.UsersCountExceeded, true)]
        [InlineData(LicenseStatus.UsersCountAtMaximum, LicenseStatus.UsersCountAtMaximum, false)]
        public void AnExceededReportIsDueWhenEitherLicenceIsOverItsSeats(LicenseStatus drs, LicenseStatus mrc, bool due)
        {
            // AtMaximum on both sides is full but not over, so no report is due; Exceeded on
            // either side is enough for one.
            Assert.Equal(due, LicenseWith(drs, mrc).AnyTrue(LicenseHelper.CommonErrorReportingCases.AnyLicenseExceeded));
        }
    }
}
