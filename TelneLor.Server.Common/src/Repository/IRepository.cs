/*
 * Generic key-value store contract: add, remove, look up with Find or the bool-returning TryFind,
 * test with Contains, enumerate keys and values, and count.
 */
using System.Collections.Generic;

namespace TelneLor.Server.Common.Repository
{
    public interface IRepository<K, V>
    {
        void Add(K key, V value);
        void Remove(K key);
        V Find(K key);
        bool Contains(K key);
        bool TryFind(K key, out V value);
        IEnumerable<K> GetKeys();
        IEnumerable<V> GetValues();
        int Count { get; }
    }
}
