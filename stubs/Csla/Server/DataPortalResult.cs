// Stand-in for CSLA .NET's DataPortalResult: written from this product's callers; not the library's code.
namespace Csla.Server
{
    using System;

    /// <summary>
    /// What a data portal operation returns to the client.
    /// </summary>
    [Serializable]
    public class DataPortalResult
    {
        /// <summary>
        /// Creates an empty result.
        /// </summary>
        public DataPortalResult()
        {
        }

        /// <summary>
        /// Creates a result carrying an object.
        /// </summary>
        /// <param name="returnObject">The created, fetched or saved object.</param>
        public DataPortalResult(object returnObject)
        {
            ReturnObject = returnObject;
        }

        /// <summary>Gets the created, fetched or saved object.</summary>
        public object ReturnObject { get; private set; }
    }
}
