using System;

namespace TelneLor.Server.Interfaces
{
    /// <summary>
    /// What the administration console reads of a licensed user of either role (Central Server or
    /// Mobile Gateway) to tell whether the signed-in user was changed.
    /// </summary>
    public interface ILicensedUser
    {
        string LoginName { get; }

        DateTime PasswordLastModifiedUtc { get; }

        bool Admin { get; }

        bool UserEnabled { get; }
    }
}
