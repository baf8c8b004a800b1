// Stand-in for CSLA .NET's ReadOnlyListBase<T, C>: written from this product's callers; not the library's code.
namespace Csla
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Base class of read-only lists: filled by DataPortal_Fetch while <see cref="IsReadOnly"/>
    /// is lifted, unchangeable otherwise.
    /// </summary>
    /// <typeparam name="T">The list type itself.</typeparam>
    /// <typeparam name="C">Type of the items.</typeparam>
    [Serializable]
    public abstract class ReadOnlyListBase<T, C> : BindingList<C>
        where T : ReadOnlyListBase<T, C>
    {
        private bool isReadOnly = true;

        /// <summary>
        /// Creates the list (read-only).
        /// </summary>
        protected ReadOnlyListBase()
        {
            AllowNew = false;
        }

        /// <summary>
        /// Gets or sets whether the list refuses changes.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            protected set { isReadOnly = value; }
        }

        /// <summary>Adds an item unless the list is read-only.</summary>
        protected override void InsertItem(int index, C item)
        {
            CheckWritable();
            base.InsertItem(index, item);
        }

        /// <summary>Removes an item unless the list is read-only.</summary>
        protected override void RemoveItem(int index)
        {
            CheckWritable();
            base.RemoveItem(index);
        }

        /// <summary>Replaces an item unless the list is read-only.</summary>
        protected override void SetItem(int index, C item)
        {
            CheckWritable();
            base.SetItem(index, item);
        }

        /// <summary>Removes every item unless the list is read-only.</summary>
        protected override void ClearItems()
        {
            CheckWritable();
            base.ClearItems();
        }

        private void CheckWritable()
        {
            if (isReadOnly)
            {
                throw new NotSupportedException("The list is read-only.");
            }
        }
    }
}
