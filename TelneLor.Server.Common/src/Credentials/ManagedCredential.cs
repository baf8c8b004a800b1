using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TelneLor.Server.Common.Credentials
{
    /// <summary>
    /// A user name and password kept for the current user in the Windows Credential Manager as a
    /// generic credential, named after the product and the given name.
    /// </summary>
    public class ManagedCredential
    {
        /// <summary>
        /// Put in front of every name, so the product's credentials stand apart from others in the
        /// user's credential store.
        /// </summary>
        public const string TargetPrefix = "TelneLor.Server:";

        private string password;

        public ManagedCredential(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Parameter 'name' has to be set.");
            }

            Target = TargetPrefix + name;
        }

        /// <summary>
        /// Name of the credential in the credential store.
        /// </summary>
        public string Target { get; private set; }

        public string UserName { get; private set; }

        public string GetPassword()
        {
            return password;
        }

        /// <summary>
        /// Loads the user name and password from the credential store; throws
        /// CredentialsAPIException when the store has no such credential or cannot be read.
        /// </summary>
        public void Read()
        {
            IntPtr credentialPtr;
            if (!InteropCredentialMethods.CredRead(Target, CRED_TYPE.CRED_TYPE_GENERIC, 0, out credentialPtr))
            {
                throw new CredentialsAPIException(string.Format("Reading credential '{0}' failed.", Target), Marshal.GetLastWin32Error());
            }

            try
            {
                var credential = (Credential)Marshal.PtrToStructure(credentialPtr, typeof(Credential));
                UserName = credential.UserName;
                password = credential.CredentialBlobSize == 0 || credential.CredentialBlob == IntPtr.Zero
                    ? string.Empty
                    : Marshal.PtrToStringUni(credential.CredentialBlob, (int)credential.CredentialBlobSize / sizeof(char));
            }
            finally
            {
                InteropCredentialMethods.CredFree(credentialPtr);
            }
        }

        /// <summary>
        /// Stores the user name and password, replacing what the store held under this name; they
        /// persist on this computer for the current user.
        /// </summary>
        public void Write(string userName, string newPassword)
        {
            byte[] secret = Encoding.Unicode.GetBytes(newPassword ?? string.Empty);
            IntPtr blob = Marshal.AllocHGlobal(Math.Max(secret.Length, 1));
            try
            {
                Marshal.Copy(secret, 0, blob, secret.Length);
                var credential = new Credential
                {
                    Type = CRED_TYPE.CRED_TYPE_GENERIC,
                    TargetName = Target,
                    UserName = userName,
                    CredentialBlob = blob,
                    CredentialBlobSize = (uint)secret.Length,
                    Persist = CRED_PERSIST.CRED_PERSIST_LOCAL_MACHINE
                };

                if (!InteropCredentialMethods.CredWrite(ref credential, 0))
                {
                    throw new CredentialsAPIException(string.Format("Writing credential '{0}' failed.", Target), Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                // The secret is wiped from unmanaged memory before it is freed.
                Marshal.Copy(new byte[secret.Length], 0, blob, secret.Length);
                Marshal.FreeHGlobal(blob);
            }

            UserName = userName;
            password = newPassword;
        }

        /// <summary>
        /// Removes the credential from the store; a credential that is not there is no error.
        /// </summary>
        public void Delete()
        {
            if (!InteropCredentialMethods.CredDelete(Target, CRED_TYPE.CRED_TYPE_GENERIC, 0))
            {
                int error = Marshal.GetLastWin32Error();
                if (error != SysCodes.ERROR_NOT_FOUND)
                {
                    throw new CredentialsAPIException(string.Format("Deleting credential '{0}' failed.", Target), error);
                }
            }

            UserName = null;
            password = null;
        }
    }
}
