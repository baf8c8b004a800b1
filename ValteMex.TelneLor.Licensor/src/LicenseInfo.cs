/*
 * Describes one licensed product: the private constructor fills the build-derived fields, and each
 * static factory adds a product name and a license version. The fields come from the executing
 * assembly's version and the global build time, with the service pack fixed at 0.
 * GetVersionDisplayString turns a version and a service pack into the short text stored in
 * VersionDisplayString.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

using ValteMex.TelneLor.Licensor.Properties;

namespace ValteMex.TelneLor.Licensor
{
    public class LicenseInfo
    {
        #region Properties

        public Version Version { get; set; }
        public string VersionDisplayString { get; set; }

        public string ProductName { get; set; }

        public DateTime BuildTime { get; set; }

        public int ServicePack { get; set; }

        public string ProductVersionSpecification { get; set; }

        public int LicenseVersion { get; set; }

        public String CountFeatureName { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Being private, this constructor is reached only through the factories below.
        /// VersionDisplayString is computed once here, so assigning Version or ServicePack later
        /// leaves it stale.
        /// </summary>
        private LicenseInfo()
        {
            // These fields are initialized from values of 
            // global application settings 
            this.Version = Assembly.GetExecutingAssembly().GetName().Version;
            this.BuildTime = global::TelneLor.BuildInfo.BuildTime;
            this.ServicePack = 0;
            this.VersionDisplayString = GetVersionDisplayString(this.Version, this.ServicePack);
            this.ProductVersionSpecification = string.Empty;
            // MainForm looks up this feature name on each license to read its seat count.
            this.CountFeatureName = "ValteMex.LicenseAmount";
        }

        /// <summary>
        /// Each factory returns a new instance, so callers can change its properties without
        /// affecting other callers.
        /// </summary>
        public static LicenseInfo GetLicenseDRS()
        {
            LicenseInfo result = new LicenseInfo();
            result.ProductName = "DRSC";
            result.LicenseVersion = 11;
            return result;
        }

        public static LicenseInfo GetLicenseDMRC()
        {
            LicenseInfo result = new LicenseInfo();
            result.ProductName = "DMRCC";
            result.LicenseVersion = 11; 
            return result;
        }

        public static LicenseInfo GetLicenseDMG()
        {
            LicenseInfo result = new LicenseInfo();
            result.ProductName = "DMG";
            result.LicenseVersion = 1;
            return result;
        }

        #endregion

        public static string GetVersionDisplayString(Version version, int servicePack)
        {
            StringBuilder sb = new StringBuilder(version.ToString(2));
            if (servicePack > 0)
            {
                sb.Append(Resources.DWGUICODE_AS0_40).Append(servicePack);
            }
            // Add the version.Revision always 
            sb.AppendFormat("b{0}", version.Revision);
            return sb.ToString();
        }
    }
}
