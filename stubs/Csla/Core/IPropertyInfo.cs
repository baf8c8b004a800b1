// Stand-in for CSLA .NET's IPropertyInfo: written from this product's callers; not the library's code.
namespace Csla.Core
{
    using System;

    /// <summary>
    /// Describes a registered property without its value type in the signature.
    /// </summary>
    public interface IPropertyInfo
    {
        /// <summary>Gets the property name.</summary>
        string Name { get; }

        /// <summary>Gets the display name of the property.</summary>
        string FriendlyName { get; }

        /// <summary>Gets the type of the property value.</summary>
        Type Type { get; }

        /// <summary>Gets the value of the property before anything is stored in it.</summary>
        object DefaultValue { get; }
    }
}
