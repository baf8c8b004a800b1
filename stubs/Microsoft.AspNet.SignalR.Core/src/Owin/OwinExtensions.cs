// Stand-in for SignalR 2's MapSignalR: written from this product's callers
// (app.MapSignalR<TConnection>(path) in an OWIN startup class); not the library's code.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hosting;
using Microsoft.AspNet.SignalR.Transports;
using Microsoft.Owin;

namespace Owin
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class OwinExtensions
    {
        /// <summary>
        /// Serves the persistent connection TConnection at path: every request whose path is path or
        /// lies below it is handed to a new TConnection instance. The path is also given to the host
        /// as an address to listen on.
        /// </summary>
        public static IAppBuilder MapSignalR<TConnection>(this IAppBuilder builder, string path) where TConnection : PersistentConnection
        {
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }

            if (string.IsNullOrEmpty(path) || !path.StartsWith("/", StringComparison.Ordinal))
            {
                throw new ArgumentException("The path must start with '/'.", "path");
            }

            // Trailing slashes are trimmed here, whereas SignalR's MapSignalR maps the path
            // through Katana's Map, which throws for a path ending in '/'.
            string basePath = path.TrimEnd('/');
            // SignalR's own MapSignalR adds no listen address for the path.
            AddHostAddress(builder, basePath);

            var endpoint = new ConnectionEndpoint(basePath);
            Func<AppFunc, AppFunc> middleware = next => environment =>
            {
                var owinRequest = new OwinRequest(environment);
                string requestPath = owinRequest.Path ?? string.Empty;
                bool matches = requestPath.Equals(basePath, StringComparison.OrdinalIgnoreCase)
                    || requestPath.StartsWith(basePath + "/", StringComparison.OrdinalIgnoreCase);
                if (!matches)
                {
                    return next(environment);
                }

                // This stub only works on an HttpListener host, reading its context from the
                // environment; SignalR's own MapSignalR runs on any OWIN host.
                var context = (HttpListenerContext)environment[typeof(HttpListenerContext).FullName];
                var request = new ServerRequest(context, environment);
                var response = new ServerResponse(context.Response, owinRequest.Environment);

                var connection = (PersistentConnection)Activator.CreateInstance(typeof(TConnection));
                connection.Initialize(endpoint);

                Task processing;
                try
                {
                    processing = connection.ProcessRequest(new HostContext(request, response)) ?? Task.FromResult(0);
                }
                catch (Exception ex)
                {
                    processing = Task.FromException(ex);
                }

                return processing.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        response.Fail();
                    }
                    else
                    {
                        response.Close();
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
            };

            return builder.Use(middleware);
        }

        private static void AddHostAddress(IAppBuilder builder, string basePath)
        {
            object value;
            var addresses = builder.Properties.TryGetValue("host.Addresses", out value) ? value as IList<IDictionary<string, object>> : null;
            if (addresses == null || addresses.Count == 0)
            {
                return;
            }

            IDictionary<string, object> first = addresses[0];
            addresses.Add(new Dictionary<string, object>
            {
                { "scheme", first["scheme"] },
                { "host", first["host"] },
                { "port", first["port"] },
                { "path", basePath },
            });
        }
    }
}
