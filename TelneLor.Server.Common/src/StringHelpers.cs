using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace TelneLor.Server.Common
{
    /// <summary>
    /// String utilities: protecting stored secrets, secure strings, random keys and cutting
    /// separated lists.
    /// </summary>
    public static class StringHelpers
    {
        /// <summary>
        /// Bytes in front of the protected data that hold its length, so a buffer read back with
        /// trailing zeros still decrypts.
        /// </summary>
        private const int LengthPrefixSize = sizeof(int);

        /// <summary>
        /// Protects the text for this machine with the Windows data protection API. The result is
        /// the length of the protected data followed by the data. Null gives null.
        /// </summary>
        public static byte[] EncryptToBytes(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }

            byte[] protectedData = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.LocalMachine);
            byte[] result = new byte[LengthPrefixSize + protectedData.Length];
            Array.Copy(BitConverter.GetBytes(protectedData.Length), result, LengthPrefixSize);
            Array.Copy(protectedData, 0, result, LengthPrefixSize, protectedData.Length);
            return result;
        }

        /// <summary>
        /// Reverses EncryptToBytes; bytes after the protected data are ignored. Null gives null and
        /// an all-zero buffer, as read from an empty column, gives an empty string.
        /// </summary>
        public static string DecryptFromBytes(byte[] encryptedBytes)
        {
            if (encryptedBytes == null)
            {
                return null;
            }

            if (encryptedBytes.Length < LengthPrefixSize)
            {
                throw new ArgumentException("The encrypted data is too short.", "encryptedBytes");
            }

            int length = BitConverter.ToInt32(encryptedBytes, 0);
            if (length == 0)
            {
                return string.Empty;
            }

            if (length < 0 || length > encryptedBytes.Length - LengthPrefixSize)
            {
                throw new ArgumentException("The encrypted data is damaged.", "encryptedBytes");
            }

            byte[] protectedData = new byte[length];
            Array.Copy(encryptedBytes, LengthPrefixSize, protectedData, 0, length);
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(protectedData, null, DataProtectionScope.LocalMachine));
        }

        /// <summary>
        /// Returns a key of the given length drawn at random from the allowed characters with a
        /// cryptographic random number generator.
        /// </summary>
        public static string GetRandomKey(int length, string allowedCharacters)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            if (string.IsNullOrEmpty(allowedCharacters))
            {
                throw new ArgumentException("Parameter 'allowedCharacters' has to be set.");
            }

            StringBuilder key = new StringBuilder(length);
            byte[] randomBytes = new byte[sizeof(uint)];
            // Values at or above this limit would favour the first characters, so they are drawn
            // again.
            ulong limit = (ulong)uint.MaxValue + 1 - (((ulong)uint.MaxValue + 1) % (ulong)allowedCharacters.Length);
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                while (key.Length < length)
                {
                    random.GetBytes(randomBytes);
                    uint value = BitConverter.ToUInt32(randomBytes, 0);
                    if (value < limit)
                    {
                        key.Append(allowedCharacters[(int)(value % (uint)allowedCharacters.Length)]);
                    }
                }
            }
            return key.ToString();
        }

        /// <summary>
        /// Copies the text into a read-only SecureString; null gives null.
        /// </summary>
        public static SecureString ConvertToSecureString(string text)
        {
            if (text == null)
            {
                return null;
            }

            SecureString secureString = new SecureString();
            foreach (char character in text)
            {
                secureString.AppendChar(character);
            }
            secureString.MakeReadOnly();
            return secureString;
        }

        /// <summary>
        /// Reads the SecureString back into a plain string; null gives null.
        /// </summary>
        public static string ConvertToUnsecureString(this SecureString secureString)
        {
            if (secureString == null)
            {
                return null;
            }

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        /// <summary>
        /// Cuts a list of items joined by the separator to at most maxLength characters, dropping
        /// whole items from the end, so "a;b;c" cut to 4 gives "a;b". Null gives null.
        /// </summary>
        public static string TrancateCharSeparatedString(string text, int maxLength, char separator)
        {
            if (text == null || text.Length <= maxLength)
            {
                return text;
            }

            int cut = text.LastIndexOf(separator, maxLength);
            return cut <= 0 ? string.Empty : text.Substring(0, cut);
        }
    }
}
