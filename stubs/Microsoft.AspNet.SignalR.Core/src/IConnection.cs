// Stand-in for SignalR 2's IConnection: written from this product's callers (Send to one connection,
// Broadcast to all); not the library's code.
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>
    /// Sends messages to the clients of one persistent connection endpoint. A value is sent as its
    /// JSON form (a string as a JSON string, a byte array as base64 text).
    /// </summary>
    public interface IConnection
    {
        Task Send(string connectionId, object value);

        Task Broadcast(object value, params string[] excludeConnectionIds);
    }
}
