// Stand-in for CSLA .NET's LocalProxy: written from this product's callers; not the library's code.
namespace Csla.DataPortalClient
{
    using System;

    using Csla.Server;

    /// <summary>
    /// Runs data portal calls in the calling process. Objects are saved in place (no copy is
    /// made before an update).
    /// </summary>
    public class LocalProxy : IDataPortalProxy
    {
        private readonly Csla.Server.DataPortal portal = new Csla.Server.DataPortal();

        /// <summary>Always false.</summary>
        public bool IsServerRemote
        {
            get { return false; }
        }

        /// <summary>Creates an object in process.</summary>
        public DataPortalResult Create(Type objectType, object criteria, DataPortalContext context)
        {
            return portal.Create(objectType, criteria, context);
        }

        /// <summary>Fetches an object in process.</summary>
        public DataPortalResult Fetch(Type objectType, object criteria, DataPortalContext context)
        {
            return portal.Fetch(objectType, criteria, context);
        }

        /// <summary>Saves an object or runs a command in process.</summary>
        public DataPortalResult Update(object obj, DataPortalContext context)
        {
            return portal.Update(obj, context);
        }

        /// <summary>Deletes an object in process.</summary>
        public DataPortalResult Delete(Type objectType, object criteria, DataPortalContext context)
        {
            return portal.Delete(objectType, criteria, context);
        }
    }
}
