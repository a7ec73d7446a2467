/*
 * Wraps one loaded AssetBundle and loads assets from it by name through coroutines. It caches one
 * promise per asset name so repeated Get calls share it, and keeps per-asset counters plus a
 * bundle-wide ReferenceCount. Get goes through Load to LoadAssetFromAssetBundle on a cache miss.
 * RemoveAllRequests drops unfinished loads, and UnloadAll clears all state and unloads the bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    public sealed class LoadedAssetBundle : ILoadedAssetBundle
    {
        private readonly AssetBundle bundle;

        private readonly Func<IEnumerator, Coroutine> startCoroutineFunc;
        
        private readonly uint version;
        
        /// <summary>
        /// Keyed by asset name. Each promise is typed by the T of the first request for that name.
        /// </summary>
        private readonly Dictionary<string, IAssetBundlePromise> loadedAssetsCache;

        /// <summary>
        /// Per-asset counter that starts at 0 on first load and rises on cache hits.
        /// RemoveAllRequests and UnloadAll remove entries here together with the cache entries.
        /// </summary>
        private readonly Dictionary<string, int> assetReferences;

        public LoadedAssetBundle(AssetBundle bundle, Func<IEnumerator, Coroutine> startCoroutineFunc, uint version)
        {
            this.bundle = bundle;
            this.startCoroutineFunc = startCoroutineFunc;
            loadedAssetsCache = new Dictionary<string, IAssetBundlePromise>(16);
            assetReferences = new Dictionary<string, int>(16);
            ReferenceCount = 0;
            this.version = version;
        }

        /// <summary>
        /// Static, so it affects every instance. When set, assets load synchronously, although the
        /// load still runs inside a coroutine.
        /// </summary>
        public static bool ForceSync { private get; set; } = false;

        /// <summary>
        /// Raised once for each dependent bundle by AssetBundleLoader and once for each successful
        /// asset load. UnloadAll resets it to 0.
        /// </summary>
        public int ReferenceCount { get; private set; }

        public IPromise<T> Get<T>(string assetName) where T : UnityEngine.Object
        {
            // A bundle that failed to load yields a rejected promise instead of an exception.
            if (bundle == null)
            {
                var resultPromiseNull = new AssetBundlePromise<T>();
                
            
                GGLog.LogError(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_INVALID, "Invalid asset bundle", assetName, version), LogMessageType.Assets);
                
                resultPromiseNull.Reject(new Exception("Invalid asset bundle"));
                return resultPromiseNull;
            }
                
            IAssetBundlePromise loadedAssetCach;

            if (loadedAssetsCache.TryGetValue(assetName, out loadedAssetCach))
            {
                assetReferences[assetName]++;

                // The cached promise must match T. For example, an asset first requested as
                // Texture2D and then as Sprite gets a rejected promise, and the cached one is left
                // untouched.
                var loadedAssetCache = loadedAssetCach as AssetBundlePromise<T>;

                if (loadedAssetCache != null)
                {
                    assetReferences[assetName]++;
                    return loadedAssetCache;
                }

                var resultPromise = new AssetBundlePromise<T>();

                var message = $"Asset {assetName} is not from type {typeof(T).Name}, but promise is of type {loadedAssetCach.GetType()}";
                GGLog.LogError(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_INVALID, message, assetName, version), LogMessageType.Assets);

                resultPromise.Reject(new Exception(message));
                return resultPromise;
            }

            var resultPromiseNoCache = new AssetBundlePromise<T>();
            Load(assetName, resultPromiseNoCache);
            return resultPromiseNoCache;
        }

        public void RemoveAllRequests()
        {
            var keysRemoveLater = new List<string>();
            
            foreach (var pair in loadedAssetsCache)
            {
                if (pair.Value.State != Statuses.Resolved)
                {
                    keysRemoveLater.Add(pair.Key);
                }
            }

            for (int i = 0; i < keysRemoveLater.Count; i++)
            {
                loadedAssetsCache.Remove(keysRemoveLater[i]);
                assetReferences.Remove(keysRemoveLater[i]);
            }
        }

        private void Load<T>(string assetName, AssetBundlePromise<T> resultPromise) where T : UnityEngine.Object
        {
            // Dictionary.Add throws on duplicate names, so this must only run after a cache miss,
            // as Get ensures.
            assetReferences.Add(assetName, 0);
            loadedAssetsCache.Add(assetName, resultPromise);
            startCoroutineFunc.Invoke(LoadAssetFromAssetBundle(assetName, resultPromise));
        }

        private IEnumerator LoadAssetFromAssetBundle<T>(string assetName, Promise<T> resultPromise) where T : UnityEngine.Object
        {
            T result;
            if (ForceSync)
            {
                result = bundle.LoadAsset<T>(assetName);
            }
            else
            {
                var request = bundle.LoadAssetAsync<T>(assetName);
                yield return request;
            
                result = request.asset as T;
            }

            // If RemoveAllRequests or UnloadAll dropped this entry while loading, the promise is
            // left unsettled, also when a later Get cached a new promise under the same name.
            if (loadedAssetsCache.TryGetValue(assetName, out var cachedPromise) && ReferenceEquals(cachedPromise, resultPromise))
            {
                // A load that returns null for the name or type counts as a failure and is
                // rejected.
                if (result != null)
                {
                    resultPromise.Resolve(result);
                    IncreaseRefCountFromDependency();
                }
                else
                {
                    var message = $"Loaded asset {assetName} is null in bundle {bundle.name}!";

                    GGLog.LogError(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_INVALID, message, assetName, version), LogMessageType.Assets);
                    
                    resultPromise.Reject(new Exception(message));
                }
            }
        }

        public void UnloadAll()
        {
            loadedAssetsCache.Clear();
            assetReferences.Clear();
            ReferenceCount = 0;
            // Passing true also destroys objects already loaded from the bundle, not just the
            // bundle data.
            bundle.Unload(true);
        }

        public void IncreaseRefCountFromDependency()
        {
            ReferenceCount++;
        }
    }
}
