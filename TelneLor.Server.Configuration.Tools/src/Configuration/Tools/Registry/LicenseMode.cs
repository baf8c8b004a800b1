namespace TelneLor.Server.Configuration.Tools.Registry
{
    /// <summary>
    /// Codes for accessing licencing mode registry setting
    /// </summary>
    public enum LicenseMode
    {
        /// <summary>
        /// Central Server licencing
        /// </summary>
        Centralized = 0,

        /// <summary>
        /// Standalone server licencing
        /// </summary>
        Standalone
    }
}
