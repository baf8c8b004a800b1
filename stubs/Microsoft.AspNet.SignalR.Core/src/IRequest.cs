// Stand-in for SignalR 2's IRequest: written from this product's callers (QueryString, Url,
// Environment); not the library's code.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>
    /// One HTTP request that reached a connection.
    /// </summary>
    public interface IRequest
    {
        /// <summary>The full request address.</summary>
        Uri Url { get; }

        /// <summary>The query string's values; a missing key reads as null.</summary>
        NameValueCollection QueryString { get; }

        /// <summary>The OWIN environment of the request (it holds the HttpListenerContext under its type's full name).</summary>
        IDictionary<string, object> Environment { get; }
    }
}
