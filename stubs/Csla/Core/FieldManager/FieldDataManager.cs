// Stand-in for CSLA .NET's FieldDataManager: written from this product's callers; not the library's code.
namespace Csla.Core.FieldManager
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds the values of the registered properties of one business object.
    /// </summary>
    [Serializable]
    public class FieldDataManager
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly object owner;

        internal FieldDataManager(object owner)
        {
            this.owner = owner;
        }

        internal bool TryGetValue(IPropertyInfo propertyInfo, out object value)
        {
            return values.TryGetValue(propertyInfo.Name, out value);
        }

        internal object GetValue(IPropertyInfo propertyInfo)
        {
            object value;
            if (values.TryGetValue(propertyInfo.Name, out value))
            {
                return value;
            }

            return propertyInfo.DefaultValue;
        }

        internal void SetValue(IPropertyInfo propertyInfo, object value)
        {
            values[propertyInfo.Name] = value;

            var child = value as IChildObject;
            if (child != null)
            {
                child.SetParent(owner);
            }
        }

        /// <summary>
        /// Gets the child objects (editable objects and lists) held in the fields.
        /// </summary>
        internal IEnumerable<IChildObject> Children
        {
            get
            {
                foreach (var value in values.Values)
                {
                    var child = value as IChildObject;
                    if (child != null)
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// Gets whether any child held in the fields has unsaved changes.
        /// </summary>
        internal bool IsChildDirty()
        {
            foreach (var child in Children)
            {
                if (child.IsDirty)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets whether every child held in the fields passes its rules.
        /// </summary>
        internal bool IsChildValid()
        {
            foreach (var child in Children)
            {
                if (!child.IsValid)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Saves every child held in the fields through the data portal's child methods
        /// (Child_Insert, Child_Update, Child_DeleteSelf), passing the parameters on.
        /// </summary>
        /// <param name="parameters">Parameters for the child methods, usually the parent.</param>
        public void UpdateChildren(params object[] parameters)
        {
            foreach (var child in new List<IChildObject>(Children))
            {
                DataPortal.UpdateChild(child, parameters);
            }
        }
    }
}
