// Stand-in for CSLA .NET's client proxy interfaces: written from this product's callers; not the library's code.
namespace Csla.DataPortalClient
{
    using System;

    using Csla.Server;

    /// <summary>
    /// Carries data portal calls from the client to a server portal.
    /// </summary>
    public interface IDataPortalProxy : IDataPortalServer
    {
        /// <summary>Gets whether the calls leave the process.</summary>
        bool IsServerRemote { get; }
    }

    /// <summary>
    /// Chooses the proxy for each business object type. Named by
    /// <see cref="ApplicationContext.DataPortalProxyFactory"/>.
    /// </summary>
    public interface IDataPortalProxyFactory
    {
        /// <summary>
        /// Creates the proxy for a business object type.
        /// </summary>
        IDataPortalProxy Create(Type objectType);

        /// <summary>
        /// Forgets any proxy type chosen earlier.
        /// </summary>
        void ResetProxyType();
    }
}
