// Stand-in for Katana's WebApp (Microsoft.Owin.Hosting) together with its HttpListener server: written
// from this product's callers (WebApp.Start<TStartup>(url) with a startup class that has
// Configuration(IAppBuilder)); not the library's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Hosting
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    /// <summary>
    /// Starts an OWIN application on an HttpListener.
    /// </summary>
    public static class WebApp
    {
        /// <summary>
        /// Creates TStartup, lets its Configuration(IAppBuilder) build the pipeline and serves it at
        /// url ("scheme://host:port/path"; host "*" or "+" listens on every address). A middleware
        /// may add addresses to the "host.Addresses" property while the pipeline is built; the
        /// listener takes them as further prefixes. Paths are not cut into a path base: every
        /// middleware sees the request's absolute path. Disposing the result stops the server.
        /// </summary>
        public static IDisposable Start<TStartup>(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }

            var builder = new AppBuilder();
            builder.AddAddress(url);

            object startup = Activator.CreateInstance(typeof(TStartup));
            MethodInfo configuration = typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) });
            if (configuration == null)
            {
                throw new EntryPointNotFoundException(string.Format(CultureInfo.InvariantCulture,
                    "The startup class {0} has no Configuration(IAppBuilder) method.", typeof(TStartup).FullName));
            }
            configuration.Invoke(startup, new object[] { builder });

            var server = new HttpListenerServer(builder.Build(), builder.GetPrefixes());
            server.Start();
            return server;
        }

        private sealed class AppBuilder : IAppBuilder
        {
            private readonly List<Func<AppFunc, AppFunc>> _middleware = new List<Func<AppFunc, AppFunc>>();
            private readonly List<IDictionary<string, object>> _addresses = new List<IDictionary<string, object>>();

            public AppBuilder()
            {
                Properties = new Dictionary<string, object>(StringComparer.Ordinal);
                // Only host.Addresses is put into the properties here. Katana's own host also
                // supplies keys such as host.OnAppDisposing and host.TraceOutput.
                Properties["host.Addresses"] = _addresses;
            }

            public IDictionary<string, object> Properties { get; private set; }

            /// <summary>
            /// Katana's AppBuilder also accepts middleware types, OwinMiddleware subclasses and
            /// objects with an Invoke method, and passes args to their constructors. This stub
            /// takes only a Func&lt;AppFunc, AppFunc&gt;, throws NotSupportedException for anything
            /// else and ignores args.
            /// </summary>
            public IAppBuilder Use(object middleware, params object[] args)
            {
                var step = middleware as Func<AppFunc, AppFunc>;
                if (step == null)
                {
                    throw new NotSupportedException("A middleware must be a Func<AppFunc, AppFunc>.");
                }

                _middleware.Add(step);
                return this;
            }

            public void AddAddress(string url)
            {
                // "*" and "+" are not valid in a Uri; they are put back when the prefix is built.
                int schemeEnd = url.IndexOf("://", StringComparison.Ordinal);
                string rest = url.Substring(schemeEnd + 3);
                int hostEnd = rest.IndexOfAny(new[] { ':', '/' });
                string host = hostEnd < 0 ? rest : rest.Substring(0, hostEnd);
                var uri = new Uri(url.Substring(0, schemeEnd + 3) + "placeholder" + rest.Substring(host.Length));

                _addresses.Add(new Dictionary<string, object>
                {
                    { "scheme", uri.Scheme },
                    { "host", host },
                    { "port", uri.Port.ToString(CultureInfo.InvariantCulture) },
                    { "path", uri.AbsolutePath },
                });
            }

            public IEnumerable<string> GetPrefixes()
            {
                return _addresses.Select(address =>
                {
                    string path = (string)address["path"];
                    if (!path.EndsWith("/", StringComparison.Ordinal))
                    {
                        path += "/";
                    }
                    return string.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}{3}", address["scheme"], address["host"], address["port"], path);
                }).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            }

            public AppFunc Build()
            {
                AppFunc app = NotFound;
                for (int i = _middleware.Count - 1; i >= 0; i--)
                {
                    app = _middleware[i](app);
                }
                return app;
            }

            private static Task NotFound(IDictionary<string, object> environment)
            {
                var context = (HttpListenerContext)environment[HttpListenerServer.ContextKey];
                context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                context.Response.Close();
                return Task.FromResult(0);
            }
        }
    }

    /// <summary>
    /// Runs an OWIN pipeline for every request an HttpListener receives.
    /// </summary>
    internal sealed class HttpListenerServer : IDisposable
    {
        internal static readonly string ContextKey = typeof(HttpListenerContext).FullName;

        private readonly Func<IDictionary<string, object>, Task> _app;
        private readonly HttpListener _listener = new HttpListener();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private Thread _acceptThread;

        public HttpListenerServer(Func<IDictionary<string, object>, Task> app, IEnumerable<string> prefixes)
        {
            _app = app;
            foreach (string prefix in prefixes)
            {
                _listener.Prefixes.Add(prefix);
            }
        }

        public void Start()
        {
            _listener.Start();
            _acceptThread = new Thread(Accept) { IsBackground = true, Name = "OWIN HttpListener" };
            _acceptThread.Start();
        }

        private void Accept()
        {
            while (!_stop.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was stopped (or failed); the loop ends with it.
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Process(context));
            }
        }

        private void Process(HttpListenerContext context)
        {
            var request = context.Request;
            // Unlike Katana's HttpListener server, this environment has no header, body or
            // protocol keys such as owin.RequestHeaders or owin.ResponseBody, so a middleware
            // reaches them through the HttpListenerContext under ContextKey. The
            // owin.CallCancelled entry is the server's stop token, not a token cancelled when the
            // client disconnects.
            var environment = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                { ContextKey, context },
                { OwinRequest.RequestMethodKey, request.HttpMethod },
                { OwinRequest.RequestSchemeKey, request.Url.Scheme },
                { OwinRequest.RequestPathBaseKey, string.Empty },
                { OwinRequest.RequestPathKey, request.Url.AbsolutePath },
                { OwinRequest.RequestQueryStringKey, request.Url.Query.TrimStart('?') },
                { OwinRequest.RemoteIpAddressKey, request.RemoteEndPoint != null ? request.RemoteEndPoint.Address.ToString() : null },
                { "owin.CallCancelled", _stop.Token },
                { "owin.Version", "1.0" },
            };

            Task task;
            try
            {
                task = _app(environment);
            }
            catch (Exception ex)
            {
                task = Task.FromException(ex);
            }

            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    try
                    {
                        context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        // The response had already been sent or the client is gone.
                    }
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        public void Dispose()
        {
            _stop.Cancel();
            try
            {
                _listener.Stop();
                _listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }

            if (_acceptThread != null)
            {
                _acceptThread.Join(TimeSpan.FromSeconds(5));
            }
        }
    }
}
