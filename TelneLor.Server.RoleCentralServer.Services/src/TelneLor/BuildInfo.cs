/*
 * Build metadata for the assembly. Its fields give an empty version specification, a build
 * timestamp, the executing assembly's version, and a map from license product keys to integers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace TelneLor
{
    internal class BuildInfo
    {
        public static readonly string ProductVersionSpecification = string.Empty;

        /// <summary>
        /// RoundtripKind keeps the trailing Z, so the value is parsed as UTC rather than local
        /// time.
        /// </summary>
        public static readonly DateTime BuildTime =
            DateTime.Parse("2018-10-19T13:15:09.9274323Z", null, DateTimeStyles.RoundtripKind);

        public static readonly Version Version = Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// The default comparer makes key lookups case-sensitive.
        /// </summary>
        public static Dictionary<string, int> LicenseProductVersionsMap = new Dictionary<string, int>
        {
            { "DMG", 1 },
            { "DRSC", 11 },
            { "DMRCC", 11 }
        };
    }
}
