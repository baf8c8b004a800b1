using System.Collections.Generic;
using System.Linq;

namespace TelneLor.Server.AdminConsole
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// IDictionary extension to safely get a value to a key
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            // A null or empty dictionary returns default(TValue), exactly as a missing key would,
            // without throwing.
            if (dictionary == null || !dictionary.Any()) return default(TValue);

            var value = default(TValue);

            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }
    }
}
