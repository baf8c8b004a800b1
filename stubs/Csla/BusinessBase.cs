// Stand-in for CSLA .NET's BusinessBase<T>: written from this product's callers; not the library's code.
namespace Csla
{
    using System;
    using System.Linq.Expressions;

    using Csla.Core;
    using Csla.Rules;

    /// <summary>
    /// Base class of editable business objects.
    /// </summary>
    /// <typeparam name="T">The business object type itself.</typeparam>
    [Serializable]
    public abstract class BusinessBase<T> : Csla.Core.BusinessBase
        where T : BusinessBase<T>
    {
        /// <summary>
        /// Creates the object.
        /// </summary>
        protected BusinessBase()
        {
        }

        /// <summary>
        /// Registers a property of the type, named by a lambda such as <c>c =&gt; c.Name</c>.
        /// </summary>
        /// <typeparam name="P">Type of the property value.</typeparam>
        /// <param name="propertyLambda">Lambda naming the property.</param>
        /// <returns>The property description used with GetProperty / SetProperty.</returns>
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
        /// Saves the object through the data portal (insert, update or delete, as its state
        /// says) and returns the saved object. An unchanged object is returned as it is.
        /// </summary>
        /// <returns>The saved object.</returns>
        public T Save()
        {
            if (IsChild)
            {
                throw new InvalidOperationException("A child object is saved through its parent.");
            }

            if (!IsDeleted && !IsValid)
            {
                throw new ValidationException("Object is not valid and can not be saved.");
            }

            if (!IsDirty)
            {
                return (T)this;
            }

            return DataPortal.Update((T)this);
        }

        /// <summary>
        /// Makes a deep copy of the object.
        /// </summary>
        /// <returns>The copy.</returns>
        public T Clone()
        {
            return (T)GetClone();
        }
    }
}
