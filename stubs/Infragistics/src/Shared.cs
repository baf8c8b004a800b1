// Stand-in for Infragistics.Shared (sub-object collections, resource customizer): written from this product's callers; not the library's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Shared
{
    /// <summary>
    /// Base of the collections that the controls expose; All gives the items as an array typed by the item type.
    /// </summary>
    public abstract class SubObjectsCollectionBase : IEnumerable
    {
        /// <summary>The list that holds the items.</summary>
        protected abstract IList InnerItems { get; }

        /// <summary>The type of the items, used for the array that All returns.</summary>
        protected virtual Type ItemType
        {
            get { return typeof(object); }
        }

        public int Count
        {
            get { return InnerItems.Count; }
        }

        /// <summary>
        /// A copy of the items; the array is created with the item type so it can be cast to a typed array.
        /// </summary>
        public virtual object[] All
        {
            get
            {
                var result = (object[])Array.CreateInstance(ItemType, InnerItems.Count);
                InnerItems.CopyTo(result, 0);
                return result;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return InnerItems.GetEnumerator();
        }
    }

    /// <summary>
    /// A typed sub-object collection.
    /// </summary>
    public abstract class SubObjectsCollectionBase<T> : SubObjectsCollectionBase, IEnumerable<T>
    {
        protected readonly List<T> Items = new List<T>();

        protected override IList InnerItems
        {
            get { return Items; }
        }

        protected override Type ItemType
        {
            get { return typeof(T); }
        }

        /// <summary>The item that matches its key; an unknown key throws, as a keyed lookup does.</summary>
        protected T ItemWithKey(Func<T, bool> match, string key)
        {
            foreach (var item in Items)
            {
                if (match(item))
                {
                    return item;
                }
            }
            throw new ArgumentException("Key not found: " + key, "key");
        }

        public T this[int index]
        {
            get { return Items[index]; }
        }

        public bool Contains(T item)
        {
            return item != null && Items.Contains(item);
        }

        public int IndexOf(T item)
        {
            return Items.IndexOf(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    /// <summary>
    /// An object with a key, as held by the keyed collections.
    /// </summary>
    public abstract class KeyedSubObjectBase
    {
        private string key;

        protected KeyedSubObjectBase()
        {
        }

        protected KeyedSubObjectBase(string key)
        {
            this.key = key;
        }

        public virtual string Key
        {
            get { return key; }
            set { key = value; }
        }

        public object Tag { get; set; }
    }

    /// <summary>
    /// Holds replacement texts for the strings that a library part shows; a part asks for a string by its name.
    /// </summary>
    public class ResourceCustomizer
    {
        private readonly Dictionary<string, string> customizedStrings = new Dictionary<string, string>(StringComparer.Ordinal);

        public void SetCustomizedString(string name, string customizedText)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            lock (customizedStrings)
            {
                customizedStrings[name] = customizedText;
            }
        }

        public string GetCustomizedString(string name)
        {
            lock (customizedStrings)
            {
                string text;
                return customizedStrings.TryGetValue(name, out text) ? text : null;
            }
        }

        public void ResetCustomizedString(string name)
        {
            lock (customizedStrings)
            {
                customizedStrings.Remove(name);
            }
        }

        public void ResetAllCustomizedStrings()
        {
            lock (customizedStrings)
            {
                customizedStrings.Clear();
            }
        }

        /// <summary>
        /// The customized text of a string, or the given default when none was set.
        /// </summary>
        internal string GetString(string name, string defaultText)
        {
            return GetCustomizedString(name) ?? defaultText;
        }
    }
}
