// Stand-in for CSLA .NET's CriteriaBase<T>: written from this product's callers; not the library's code.
namespace Csla
{
    using System;

    /// <summary>
    /// Base class of criteria objects passed to DataPortal_XYZ methods.
    /// </summary>
    /// <typeparam name="T">The criteria type itself.</typeparam>
    [Serializable]
    public abstract class CriteriaBase<T>
        where T : CriteriaBase<T>
    {
        /// <summary>
        /// Creates the criteria.
        /// </summary>
        protected CriteriaBase()
        {
        }
    }
}
