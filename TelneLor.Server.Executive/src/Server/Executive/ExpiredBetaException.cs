using System;

namespace TelneLor.Server.Executive
{
    /// <summary>
    /// Raised when a beta build has passed its expiry date; the service start lets it through
    /// without logging.
    /// </summary>
    [Serializable]
    public class ExpiredBetaException : Exception
    {
        public ExpiredBetaException(string message)
            : base(message)
        {
        }
    }
}
