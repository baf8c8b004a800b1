/*
 * P/Invoke declarations for the Windows Credential Management functions in Advapi32, used to
 * write, read, free, delete and enumerate stored credentials. Each one sets SetLastError = true,
 * so after a false return the caller can read the Win32 error with Marshal.GetLastWin32Error and
 * compare it with codes such as those in SysCodes.
 */
using System;
using System.Runtime.InteropServices;

namespace TelneLor.Server.Common.Credentials
{
    internal static class InteropCredentialMethods
    {
        [DllImport("Advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredWrite(ref Credential userCredential, UInt32 flags);

        [DllImport("Advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredRead(string target, CRED_TYPE type, int reservedFlag, out IntPtr credentialPtr);

        /// <summary>
        /// CredRead and CredEnumerate return buffers through their out IntPtr that the system
        /// allocates, and these must be released with CredFree once they have been read.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredFree", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredFree(IntPtr cred);

        [DllImport("Advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredDelete(string target, CRED_TYPE type, int flags);

        [DllImport("advapi32", EntryPoint = "CredEnumerate", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CredEnumerate(string filter, int flag, out int count, out IntPtr credentialsPointer);
    }
}
