/*
 * Keeps IRepository entries in a Dictionary in memory, so each operation follows Dictionary rules
 * for duplicate, missing and null keys.
 */
using System.Collections.Generic;
namespace TelneLor.Server.Common.Repository
{
    public class InMemoryRepository<K, V>:IRepository<K,V>
    {
        private readonly IDictionary<K, V> _innerDictionary;

        public InMemoryRepository()
        {
            _innerDictionary = new Dictionary<K, V>();
        }

        public void Add(K key, V value)
        {
            // A duplicate key throws ArgumentException rather than replacing the stored value.
            _innerDictionary.Add(key, value);
        }

        public void Remove(K key)
        {
            // Removing a key that is not present does nothing.
            _innerDictionary.Remove(key);
        }

        public V Find(K key)
        {
            V value;
            // The return value is ignored, so a missing key yields default(V), e.g. null or 0; use
            // TryFind or Contains to tell a missing key from a stored default.
            _innerDictionary.TryGetValue(key, out value);
            return value;
        }

        internal void Clear()
        {
            _innerDictionary.Clear();
        }

        public IEnumerable<K> GetKeys()
        {
            // Returns the live key collection, so changing the repository while enumerating it
            // throws.
            return _innerDictionary.Keys;
        }

        public IEnumerable<V> GetValues()
        {
            return _innerDictionary.Values;
        }

        public bool Contains(K key)
        {
            return _innerDictionary.ContainsKey(key);
        }

        public bool TryFind(K key, out V value)
        {
            return _innerDictionary.TryGetValue(key, out value);
        }

        public int Count
        {
            get { return _innerDictionary.Keys.Count; }
        }
    }
}
