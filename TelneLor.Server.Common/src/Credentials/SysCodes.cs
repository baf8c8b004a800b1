/*
 * Win32 error codes that credential calls can report through the last-error value, kept as
 * constants for comparison.
 */
namespace TelneLor.Server.Common.Credentials
{
    public static class SysCodes
    {
        public const int ERROR_ALREADY_EXISTS = 183;				// winerror
        public const int ERROR_NO_SUCH_LOGON_SESSION = 1312;		// winerror
        public const int ERROR_INVALID_FLAGS = 1004;				// winerror
        public const int ERROR_NOT_FOUND = 1168;					// winerror

    }

}
