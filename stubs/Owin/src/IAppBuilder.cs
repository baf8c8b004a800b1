// Stand-in for OWIN's IAppBuilder: written from this product's callers (a startup class's
// Configuration(IAppBuilder), handed on to MapSignalR); not the library's code.
using System;
using System.Collections.Generic;

namespace Owin
{
    /// <summary>
    /// Builds a host's request pipeline. A middleware given to Use is a
    /// Func&lt;AppFunc, AppFunc&gt;, AppFunc being Func&lt;IDictionary&lt;string, object&gt;, Task&gt;:
    /// it receives the next step and returns its own.
    /// </summary>
    public interface IAppBuilder
    {
        /// <summary>
        /// Values the host shares with the middleware (for example "host.Addresses").
        /// </summary>
        IDictionary<string, object> Properties { get; }

        /// <summary>
        /// Adds a middleware at the end of the pipeline.
        /// </summary>
        IAppBuilder Use(object middleware, params object[] args);
    }
}
