/*
 * Holds static build data: an empty version specification, a fixed UTC build timestamp, the
 * running assembly's version, and a mutable map from license product codes to integers.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace TelneLor
{
    internal class BuildInfo
    {
        public static readonly string ProductVersionSpecification = string.Empty;

        /// <summary>
        /// RoundtripKind keeps the trailing Z, so the parsed value has DateTimeKind.Utc and is not
        /// shifted to local time.
        /// </summary>
        public static readonly DateTime BuildTime = DateTime.Parse("2018-10-19T13:15:09.9274323Z", null, System.Globalization.DateTimeStyles.RoundtripKind);

        public static readonly Version Version = Assembly.GetExecutingAssembly().GetName().Version;

        public static Dictionary<string,int> LicenseProductVersionsMap = new Dictionary<string, int>
        {
            {"DMG", 1},
            {"DRSC", 11},
            { "DMRCC", 11}
        };

    }
}
