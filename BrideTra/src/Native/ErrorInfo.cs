// Stand-in for part of BrideTra's native half (not in the source tree): the event data of
// GatewayLibrary.OnFatalError, written from its callers.
using System;

namespace BrideTra
{
    /// <summary>
    /// Says why the gateway library cannot go on.
    /// </summary>
    public class ErrorInfo : EventArgs
    {
        private readonly string m_errorMessage;

        public ErrorInfo(string errorMessage)
        {
            m_errorMessage = errorMessage;
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
        }
    }
}
