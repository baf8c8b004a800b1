// Stand-in for Katana's OwinRequest: written from this product's callers (the SignalR stand-in reads
// a request's path and query through it); not the library's code.
using System;
using System.Collections.Generic;

namespace Microsoft.Owin
{
    /// <summary>
    /// Typed view of the request values in an OWIN environment dictionary.
    /// </summary>
    public class OwinRequest
    {
        public const string RequestPathKey = "owin.RequestPath";
        public const string RequestPathBaseKey = "owin.RequestPathBase";
        public const string RequestQueryStringKey = "owin.RequestQueryString";
        public const string RequestMethodKey = "owin.RequestMethod";
        public const string RequestSchemeKey = "owin.RequestScheme";
        public const string RemoteIpAddressKey = "server.RemoteIpAddress";

        public OwinRequest(IDictionary<string, object> environment)
        {
            if (environment == null)
            {
                throw new ArgumentNullException("environment");
            }

            Environment = environment;
        }

        public IDictionary<string, object> Environment { get; private set; }

        public string Path
        {
            get { return Get<string>(RequestPathKey); }
        }

        public string PathBase
        {
            get { return Get<string>(RequestPathBaseKey); }
        }

        public string QueryString
        {
            get { return Get<string>(RequestQueryStringKey); }
        }

        public string Method
        {
            get { return Get<string>(RequestMethodKey); }
        }

        public string Scheme
        {
            get { return Get<string>(RequestSchemeKey); }
        }

        public string RemoteIpAddress
        {
            get { return Get<string>(RemoteIpAddressKey); }
        }

        private T Get<T>(string key)
        {
            object value;
            return Environment.TryGetValue(key, out value) ? (T)value : default(T);
        }
    }
}
