// Stand-in for CSLA .NET's BusinessListBase<T, C>: written from this product's callers; not the library's code.
namespace Csla
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Csla.Core;
    using Csla.Rules;

    /// <summary>
    /// Base class of editable lists of child business objects. Removed children that were
    /// already stored are kept in <see cref="DeletedList"/> until the list is saved.
    /// </summary>
    /// <typeparam name="T">The list type itself.</typeparam>
    /// <typeparam name="C">Type of the child objects.</typeparam>
    [Serializable]
    public abstract class BusinessListBase<T, C> : BindingList<C>, IEditableListState
        where T : BusinessListBase<T, C>
        where C : Csla.Core.BusinessBase
    {
        private readonly List<C> deletedList = new List<C>();
        private bool isChild;
        private object parent;

        /// <summary>
        /// Creates the list.
        /// </summary>
        protected BusinessListBase()
        {
            AllowNew = false;
        }

        #region Status

        /// <summary>Gets the removed children still to be deleted from the store.</summary>
        protected List<C> DeletedList
        {
            get { return deletedList; }
        }

        /// <summary>Gets the object this list belongs to.</summary>
        protected object Parent
        {
            get { return parent; }
        }

        /// <summary>Gets whether the list is a child, saved only with its parent.</summary>
        public bool IsChild
        {
            get { return isChild; }
        }

        /// <summary>Gets whether any child was removed or has changes.</summary>
        public virtual bool IsDirty
        {
            get
            {
                if (deletedList.Count > 0)
                {
                    return true;
                }

                foreach (var child in this)
                {
                    if (child.IsDirty)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>Gets whether every child breaks no rule.</summary>
        public virtual bool IsValid
        {
            get
            {
                foreach (var child in this)
                {
                    if (!child.IsValid)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>Marks the list as a child, saved only through its parent.</summary>
        protected void MarkAsChild()
        {
            isChild = true;
        }

        #endregion

        #region Saving

        /// <summary>
        /// Saves the list through the data portal and returns the saved list.
        /// </summary>
        public T Save()
        {
            if (isChild)
            {
                throw new InvalidOperationException("A child list is saved through its parent.");
            }

            if (!IsValid)
            {
                throw new ValidationException("Object is not valid and can not be saved.");
            }

            return DataPortal.Update((T)this);
        }

        /// <summary>
        /// Saves a root list: saves its children.
        /// </summary>
        protected virtual void DataPortal_Update()
        {
            Child_Update();
        }

        /// <summary>
        /// Saves the children: deletes the removed ones, then inserts new and updates changed
        /// ones through their Child_XYZ methods, handing the parameters on.
        /// </summary>
        /// <param name="parameters">Parameters for the child methods.</param>
        protected virtual void Child_Update(params object[] parameters)
        {
            var raise = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            try
            {
                foreach (var child in deletedList)
                {
                    DataPortal.UpdateChild(child, parameters);
                }

                deletedList.Clear();

                foreach (var child in new List<C>(this))
                {
                    DataPortal.UpdateChild(child, parameters);
                }
            }
            finally
            {
                RaiseListChangedEvents = raise;
            }
        }

        #endregion

        #region List changes

        /// <summary>
        /// Adds a child and makes this list its parent.
        /// </summary>
        protected override void InsertItem(int index, C item)
        {
            ((IChildObject)item).SetParent(this);
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Removes a child; a stored child is kept for deletion on save.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            DeleteChild(item);
        }

        /// <summary>
        /// Replaces a child; a stored child that is replaced is kept for deletion on save.
        /// </summary>
        protected override void SetItem(int index, C item)
        {
            var old = this[index];
            ((IChildObject)item).SetParent(this);
            base.SetItem(index, item);
            if (!ReferenceEquals(old, item))
            {
                DeleteChild(old);
            }
        }

        /// <summary>
        /// Removes every child; stored children are kept for deletion on save.
        /// </summary>
        protected override void ClearItems()
        {
            var removed = new List<C>(this);
            base.ClearItems();
            foreach (var item in removed)
            {
                DeleteChild(item);
            }
        }

        private void DeleteChild(C item)
        {
            var state = (IEditableObjectState)item;
            if (!state.IsNew)
            {
                state.MarkDeletedAsChild();
                deletedList.Add(item);
            }
        }

        #endregion

        #region State used by the data portal and parents

        object IChildObject.ParentObject
        {
            get { return parent; }
        }

        void IChildObject.SetParent(object newParent)
        {
            parent = newParent;
        }

        void IEditableListState.MarkAsChildState()
        {
            MarkAsChild();
        }

        void IEditableListState.UpdateChildren(object[] parameters)
        {
            Child_Update(parameters);
        }

        #endregion
    }
}
