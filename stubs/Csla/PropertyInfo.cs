// Stand-in for CSLA .NET's PropertyInfo<T>: written from this product's callers; not the library's code.
namespace Csla
{
    using System;

    using Csla.Core;

    /// <summary>
    /// Describes one registered property of a business object.
    /// </summary>
    /// <typeparam name="T">Type of the property value.</typeparam>
    public class PropertyInfo<T> : IPropertyInfo
    {
        private readonly string name;
        private readonly string friendlyName;
        private readonly bool hasDefaultValue;
        private readonly T defaultValue;

        /// <summary>
        /// Creates a property description.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        public PropertyInfo(string name)
            : this(name, null)
        {
        }

        /// <summary>
        /// Creates a property description with a display name.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="friendlyName">Display name of the property.</param>
        public PropertyInfo(string name, string friendlyName)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.name = name;
            this.friendlyName = friendlyName;
        }

        /// <summary>
        /// Creates a property description with a display name and a default value.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <param name="friendlyName">Display name of the property.</param>
        /// <param name="defaultValue">Value of the property before anything is stored.</param>
        public PropertyInfo(string name, string friendlyName, T defaultValue)
            : this(name, friendlyName)
        {
            this.defaultValue = defaultValue;
            hasDefaultValue = true;
        }

        /// <summary>
        /// Gets the property name.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Gets the display name of the property (the name when none was given).
        /// </summary>
        public string FriendlyName
        {
            get { return string.IsNullOrEmpty(friendlyName) ? name : friendlyName; }
        }

        /// <summary>
        /// Gets the type of the property value.
        /// </summary>
        public Type Type
        {
            get { return typeof(T); }
        }

        /// <summary>
        /// Gets the value a property has before anything is stored in it: the registered
        /// default, else the type's default and an empty string for strings.
        /// </summary>
        public T DefaultValue
        {
            get
            {
                if (hasDefaultValue)
                {
                    return defaultValue;
                }

                if (typeof(T) == typeof(string))
                {
                    return (T)(object)string.Empty;
                }

                return default(T);
            }
        }

        object IPropertyInfo.DefaultValue
        {
            get { return DefaultValue; }
        }

        /// <summary>
        /// Returns the property name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
