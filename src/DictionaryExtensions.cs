using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds amount to the value stored under key; a missing key counts as 0.
        /// </summary>
        public static void Increase<TKey>(this Dictionary<TKey, long> dictionary, TKey key, long amount)
        {
            dictionary.TryGetValue(key, out long value);
            dictionary[key] = value + amount;
        }
    }
}
