/*
 * Outcomes of a license check that compares enabled users with license seats. Each value carries
 * Description text that can be read through System.ComponentModel, and LicenseNotFound is zero,
 * the default.
 */
using System;
using System.ComponentModel;

namespace TelneLor.Server.Common.Licensing
{
    [Serializable]
    public enum LicenseStatus
    {
        [Description("Valid license not found.")]
        LicenseNotFound = 0,
        [Description("Enabled users count is less than license seats count.")]
        UsersCountInLimit,
        [Description("Enabled users count equals license seats count.")]
        UsersCountAtMaximum,
        [Description("Enabled users count is greater than license seats count.")]
        UsersCountExceeded
    }
}
