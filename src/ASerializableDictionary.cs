using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// A dictionary Unity can serialize: the entries are stored as two parallel lists, keys[i]
    /// maps to values[i], and are read back into the dictionary after loading. Subclass it with
    /// concrete types, since Unity doesn't serialize generic classes.
    /// </summary>
    [Serializable]
    public abstract class ASerializableDictionary<K, V> : Dictionary<K, V>, ISerializationCallbackReceiver
    {
        [SerializeField] List<K> keys = new List<K>();
        [SerializeField] List<V> values = new List<V>();

        public Dictionary<K, V> Dictionary => this;

        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();
            foreach (var pair in this)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        /// <summary>
        /// A later duplicate key overwrites the earlier one; surplus keys or values are ignored.
        /// </summary>
        public void OnAfterDeserialize()
        {
            Clear();
            int count = Math.Min(keys.Count, values.Count);
            for (int i = 0; i < count; i++)
            {
                this[keys[i]] = values[i];
            }
        }
    }
}
