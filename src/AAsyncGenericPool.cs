using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Pool whose prefab is loaded from the asset bundles on Awake. Until then it is not
    /// initialized; AddInitializeListener queues work for that moment.
    /// </summary>
    public abstract class AAsyncGenericPool<T> : AGenericPool<T> where T : AGameObjectPoolable
    {
        [SerializeField, Tooltip("Asset name of the prefab")] string prefabAssetName;

        Action initialized;

        public bool HasBeenIntialized { get; private set; }

        /// <summary>
        /// Every element handed out and not yet returned.
        /// </summary>
        public List<T> ActiveElements { get; } = new List<T>();

        protected override void Awake()
        {
            AssetBundleService.Get<GameObject>(prefabAssetName).Then(go =>
            {
                prefab = go.GetComponent<T>();
                FillPool();
                HasBeenIntialized = true;
                Action listeners = initialized;
                initialized = null;
                listeners.Dispatch();
            }, e => GGLog.LogError("Can't load pool prefab " + prefabAssetName + " [" + e + "]", LogMessageType.Assets));
        }

        /// <summary>
        /// Runs the listener at once when the pool is already initialized.
        /// </summary>
        public void AddInitializeListener(Action listener)
        {
            if (HasBeenIntialized)
            {
                listener();
                return;
            }

            initialized += listener;
        }

        public override T GetElementFromPool()
        {
            T element = base.GetElementFromPool();
            if (element != null)
            {
                ActiveElements.Add(element);
            }

            return element;
        }

        public override void ReturnToPool(T element)
        {
            base.ReturnToPool(element);
            ActiveElements.Remove(element);
        }
    }
}
