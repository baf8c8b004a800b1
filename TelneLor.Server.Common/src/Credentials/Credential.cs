using System;
using System.Runtime.InteropServices;

namespace TelneLor.Server.Common.Credentials
{
    /// <summary>
    /// The CREDENTIAL structure of the Credential Management API, as CredWrite takes it and
    /// CredRead returns it.
    /// </summary>
    /// <remarks>Layout is taken from wincred.h.</remarks>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct Credential
    {
        public UInt32 Flags;
        public CRED_TYPE Type;
        public string TargetName;
        public string Comment;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
        /// <summary>
        /// Size in bytes of the secret CredentialBlob points to.
        /// </summary>
        public UInt32 CredentialBlobSize;
        public IntPtr CredentialBlob;
        public CRED_PERSIST Persist;
        public UInt32 AttributeCount;
        public IntPtr Attributes;
        public string TargetAlias;
        public string UserName;
    }
}
