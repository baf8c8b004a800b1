/*
 * Generates session ids as ten decimal digits. Each digit is drawn from a cryptographic random
 * number generator, with rejection sampling so that every digit is equally likely.
 * SessionGenerationException is a plain message-carrying exception type.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionGeneration.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionGeneration
{
    [Serializable]
    public class SessionGenerationException : Exception
    {

        public SessionGenerationException(string message)
            : base(message)
        {
        }
    }

    public class SessionIdGeneratingStrategy : ISessionIdGeneratingStrategy
    {
        #region Variables/Properties
        private static readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();
        private static readonly object _syncLock = new object();

        private const int MinValue = 0;
        private const int MaxValue = 10;
        private const int SessionKeyLength = 10;

        #endregion

        #region ISessionIdGeneratingStrategy members
        public string Generate()
        {
            StringBuilder basBuilder = new StringBuilder();

            // The generator instance is static and shared, so the lock serializes its use across
            // concurrent callers.
            lock (_syncLock)
            {
                int i;
                for (i = 0; i < SessionKeyLength; i++)
                {
                    basBuilder.Append(NextDigit());
                }
            }

            return basBuilder.ToString();
        }
        #endregion

        #region Private methods
        private static int NextDigit()
        {
            int range = MaxValue - MinValue;
            // With range 10, limit is 256 - 6 = 250; bytes 250 to 255 are redrawn, so each digit
            // 0-9 maps from exactly 25 byte values and none is favoured.
            int limit = 256 - (256 % range);
            byte[] buffer = new byte[1];
            do
            {
                _random.GetBytes(buffer);
            } while (buffer[0] >= limit);

            return MinValue + (buffer[0] % range);
        }
        #endregion
    }
}
