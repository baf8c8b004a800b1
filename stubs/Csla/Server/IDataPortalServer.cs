// Stand-in for CSLA .NET's IDataPortalServer: written from this product's callers; not the library's code.
namespace Csla.Server
{
    using System;

    /// <summary>
    /// The four data portal operations, as both proxies and the server portal offer them.
    /// Execute travels as an Update of a command object.
    /// </summary>
    public interface IDataPortalServer
    {
        /// <summary>Creates a new object (DataPortal_Create).</summary>
        DataPortalResult Create(Type objectType, object criteria, DataPortalContext context);

        /// <summary>Fetches an object (DataPortal_Fetch).</summary>
        DataPortalResult Fetch(Type objectType, object criteria, DataPortalContext context);

        /// <summary>Saves an object or runs a command (DataPortal_Insert / Update / DeleteSelf / Execute).</summary>
        DataPortalResult Update(object obj, DataPortalContext context);

        /// <summary>Deletes an object by criteria (DataPortal_Delete).</summary>
        DataPortalResult Delete(Type objectType, object criteria, DataPortalContext context);
    }
}
