// Stand-in for CSLA .NET's ReadOnlyBase<T>: written from this product's callers; not the library's code.
namespace Csla
{
    using System;
    using System.Linq.Expressions;

    using Csla.Core;
    using Csla.Core.FieldManager;

    /// <summary>
    /// Base class of read-only business objects: values are loaded by DataPortal_Fetch and
    /// only read afterwards.
    /// </summary>
    /// <typeparam name="T">The business object type itself.</typeparam>
    [Serializable]
    public abstract class ReadOnlyBase<T>
        where T : ReadOnlyBase<T>
    {
        private readonly FieldDataManager fieldManager;

        /// <summary>
        /// Creates the object.
        /// </summary>
        protected ReadOnlyBase()
        {
            fieldManager = new FieldDataManager(this);
        }

        /// <summary>
        /// Registers a property of the type, named by a lambda such as <c>c =&gt; c.Name</c>.
        /// </summary>
        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> propertyLambda)
        {
            return PropertyInfoManager.RegisterProperty<T, P>(propertyLambda);
        }

        /// <summary>
        /// Registers a property of the type with a display name and a default value.
        /// </summary>
        /// <typeparam name="P">Type of the property value.</typeparam>
        /// <param name="propertyLambda">Lambda naming the property.</param>
        /// <param name="friendlyName">Display name of the property.</param>
        /// <param name="defaultValue">Value of the property before anything is stored.</param>
        /// <returns>The property description used with GetProperty / SetProperty.</returns>
        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> propertyLambda, string friendlyName, P defaultValue)
        {
            return PropertyInfoManager.RegisterProperty<T, P>(propertyLambda, friendlyName, defaultValue);
        }

        /// <summary>
        /// Gets a property value.
        /// </summary>
        protected P GetProperty<P>(PropertyInfo<P> propertyInfo)
        {
            return ReadProperty(propertyInfo);
        }

        /// <summary>
        /// Reads a property value.
        /// </summary>
        protected P ReadProperty<P>(PropertyInfo<P> propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException("propertyInfo");
            }

            var value = fieldManager.GetValue(propertyInfo);
            return value == null ? default(P) : (P)value;
        }

        /// <summary>
        /// Stores a property value.
        /// </summary>
        protected void LoadProperty<P>(PropertyInfo<P> propertyInfo, P newValue)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException("propertyInfo");
            }

            fieldManager.SetValue(propertyInfo, newValue);
        }
    }
}
