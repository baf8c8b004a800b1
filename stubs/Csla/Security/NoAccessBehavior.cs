// Stand-in for CSLA .NET's NoAccessBehavior: written from this product's callers; not the library's code.
namespace Csla.Security
{
    /// <summary>
    /// What a property access does when the user may not read or write the property.
    /// </summary>
    public enum NoAccessBehavior
    {
        /// <summary>Return the default value (read) or ignore the value (write).</summary>
        SuppressException,

        /// <summary>Throw a security exception.</summary>
        ThrowException
    }
}
