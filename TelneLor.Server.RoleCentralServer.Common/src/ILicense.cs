/*
 * Exposes license information and status as read-only properties, one pair for each of two fixed
 * suffixes, instead of a lookup by product code.
 */
using TelneLor.Server.Common.Licensing;

namespace TelneLor.Server.RoleCentralServer.Common
{
    public interface ILicense
    {
        LicenseInformation LicenseInformationDRS { get; }
        LicenseInformation LicenseInformationMRC { get; }
        LicenseStatus LicenseStatusDRS { get; }
        LicenseStatus LicenseStatusMRC { get; }
    }
}
