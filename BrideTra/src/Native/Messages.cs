// Stand-in for part of BrideTra's native half (not in the source tree): the two failure messages the
// visible code sends to a mobile client. The product's message layouts are not in the tree; these
// carry only what the gateway library has to say (a reason, and for a session an error code) and
// go out in the plain stand-in line format of ClientToAgentProtocolEngine.
namespace MrcMessages
{
    /// <summary>
    /// Tells the client that its sign-in was refused, and why.
    /// </summary>
    public unsafe struct _AUTH_INFO_FAILED
    {
        public const int MaxReasonLength = 512;

        public int ReasonLength;
        public fixed char Reason[MaxReasonLength];

        public void SetReason(string reason)
        {
            string text = reason ?? string.Empty;
            ReasonLength = System.Math.Min(text.Length, MaxReasonLength);
            fixed (char* target = Reason)
            {
                for (int i = 0; i < ReasonLength; i++)
                {
                    target[i] = text[i];
                }
            }
        }

        public string GetReason()
        {
            fixed (char* source = Reason)
            {
                return new string(source, 0, ReasonLength);
            }
        }
    }
}

namespace GatewayMessages
{
    /// <summary>
    /// Tells the client that a request of its session failed: the error code (a
    /// HostListErrorCodes value for a host list) and the message for the user.
    /// </summary>
    public unsafe struct _MSG_GW_SESSION_FAILED
    {
        public const int MaxMessageLength = 512;

        public int ErrorCode;
        public int MessageLength;
        public fixed char Message[MaxMessageLength];

        public void SetMessage(string message)
        {
            string text = message ?? string.Empty;
            MessageLength = System.Math.Min(text.Length, MaxMessageLength);
            fixed (char* target = Message)
            {
                for (int i = 0; i < MessageLength; i++)
                {
                    target[i] = text[i];
                }
            }
        }

        public string GetMessage()
        {
            fixed (char* source = Message)
            {
                return new string(source, 0, MessageLength);
            }
        }
    }
}
