// Stand-in for SignalR 2's HostContext, IResponse and the End extension: written from this product's
// callers (a connection's ProcessRequest override answering a request itself); not the library's code.
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR.Hosting
{
    /// <summary>
    /// The request and response a connection processes.
    /// </summary>
    public class HostContext
    {
        public HostContext(IRequest request, IResponse response)
        {
            Request = request;
            Response = response;
        }

        public IRequest Request { get; private set; }

        public IResponse Response { get; private set; }
    }

    /// <summary>
    /// The answer to a request. What is written is sent when the request's processing ends, or at
    /// once after Flush (the answer then streams).
    /// </summary>
    public interface IResponse
    {
        CancellationToken CancellationToken { get; }

        int StatusCode { get; set; }

        string ContentType { get; set; }

        void Write(ArraySegment<byte> data);

        Task Flush();
    }

    public static class ResponseExtensions
    {
        /// <summary>
        /// Writes the text as UTF-8 as the whole answer.
        /// </summary>
        public static Task End(this IResponse response, string data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data ?? string.Empty);
            response.Write(new ArraySegment<byte>(bytes));
            return Task.FromResult(0);
        }
    }
}
