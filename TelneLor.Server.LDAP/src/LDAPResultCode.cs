namespace TelneLor.Support.Contract.Constants
{
    /// <summary>
    /// LDAP result codes that the drivers map directory errors onto; the values are the ones the
    /// LDAPExceptionResolver looks up.
    /// </summary>
    public static class LDAPResultCode
    {
        /// <summary>
        /// LDAP_INVALID_CREDENTIALS
        /// </summary>
        public const ushort INVALID_CREDENTIALS = 49;

        /// <summary>
        /// LDAP_SERVER_DOWN
        /// </summary>
        public const ushort SERVER_DOWN = 81;
    }
}
