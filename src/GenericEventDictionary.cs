using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Events keyed by K: listeners subscribe to one key and Fire reaches only the listeners of that
    /// key.
    /// </summary>
    public class GenericEventDictionary<K, V>
    {
        readonly Dictionary<K, Action<V>> events = new Dictionary<K, Action<V>>();

        public void AddListener(K key, Action<V> listener)
        {
            Action<V> current;
            events.TryGetValue(key, out current);
            events[key] = current + listener;
        }

        public void RemoveListener(K key, Action<V> listener)
        {
            Action<V> current;
            if (events.TryGetValue(key, out current))
            {
                current -= listener;
                if (current == null)
                    events.Remove(key);
                else
                    events[key] = current;
            }
        }

        /// <summary>
        /// A key without listeners fires nothing.
        /// </summary>
        public void Fire(K key, V value)
        {
            Action<V> current;
            if (events.TryGetValue(key, out current))
            {
                current(value);
            }
        }
    }
}
