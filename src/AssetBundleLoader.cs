/*
 * Loads Unity asset bundles by name and keeps one shared promise per bundle, so callers asking for
 * the same bundle get the same result. Initialize must finish first: it reads the streaming-assets
 * version table, then the remote version table (or reuses the streaming one), then downloads the
 * manifest bundle. Load reads the manifest's dependency list, loads those bundles first, and then
 * starts the bundle's own download coroutine. When runningDownloads has reached
 * MaxAllowedDownloads, the coroutine is queued instead, and each DownloadBundle that finishes
 * starts the next queued one. GetPath decides per bundle whether the local streaming copy or the
 * versioned remote path is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace PELSALIA.AoK
{
    public sealed class AssetBundleLoader : IAssetBundleLoader
    {
        /// <summary>
        /// Supplies file paths, the concurrent download limit and the flags that control cache
        /// wiping and streaming-only mode.
        /// </summary>
        private readonly AssetBundleRuntimeConfiguration bundleConfig;
        /// <summary>
        /// Maps a bundle name to its load promise. The entry is added before loading begins, so
        /// repeated or recursive Load calls for the same name share one promise. Failure paths
        /// remove the entry so that a later Load tries again.
        /// </summary>
        private readonly Dictionary<string, Promise<ILoadedAssetBundle>> cachedBundles;
        /// <summary>
        /// Download coroutines held back because the running count reached MaxAllowedDownloads.
        /// DownloadBundle releases them one at a time as downloads finish.
        /// </summary>
        private readonly Queue<IEnumerator> downloadQueue;
        /// <summary>
        /// Guards downloadQueue and runningDownloads, which Load, DownloadBundle and
        /// RemoveAllRequests all touch.
        /// </summary>
        private readonly object downloadQueueLock;

        /// <summary>
        /// Counts DownloadBundle coroutines that have started and not yet finished. It is increased
        /// when the coroutine begins running, not when it is enqueued.
        /// </summary>
        private int runningDownloads;

        /// <summary>
        /// Remote version table that Load and LoadManifest use to look up a bundle's version.
        /// LoadVersionConfig sets it.
        /// </summary>
        private AssetBundleVersionConfig versionConfig;
        /// <summary>
        /// Version table of bundles shipped in streaming assets. It stays null if its download
        /// fails, and GetPath then always chooses remote paths.
        /// </summary>
        private AssetBundleVersionConfig versionStreamingConfig;
        /// <summary>
        /// Set by LoadManifest. Load rejects every request while this is still null.
        /// </summary>
        private AssetBundleManifest manifest;
        /// <summary>
        /// Runs every coroutine this loader creates, because the loader is not itself a coroutine
        /// host.
        /// </summary>
        private readonly Func<IEnumerator, Coroutine> startCoroutine;
        private readonly AssetBundleLogSetup log;
        
        public AssetBundleLoader(AssetBundleRuntimeConfiguration bundleConfiguration, Func<IEnumerator, Coroutine> startCoroutineFunc, AssetBundleLogSetup log)
        {
            this.log = log;
            startCoroutine = startCoroutineFunc;
            bundleConfig = bundleConfiguration;
            cachedBundles = new Dictionary<string, Promise<ILoadedAssetBundle>>(8);
            downloadQueue = new Queue<IEnumerator>();
            runningDownloads = 0;

            downloadQueueLock = new object();
         
            // In streaming-only mode, Unity's cache of previously downloaded bundles is cleared
            // every time a loader is constructed.
            if (bundleConfig.OnlyUseStreamingAssets)
            {
                Caching.ClearCache();
            }

            // The stored id makes the cache wipe happen once per increase of
            // WipeAssetBundleProcessId. For example, with 3 stored and 4 configured, the cache is
            // cleared and 4 is stored; on the next start 4 > 4 is false, so the cache is kept.
            var lastWipedAssetBundleProcessId =  PlayerPrefs.GetInt("LastWipedAssetBundleProcessId", 0);
            if (bundleConfiguration.WipeAssetBundleProcessId > lastWipedAssetBundleProcessId)
            {
                Caching.ClearCache();
                PlayerPrefs.SetInt("LastWipedAssetBundleProcessId", bundleConfiguration.WipeAssetBundleProcessId);
            }
        }

        /// <summary>
        /// The steps are chained in this order because LoadVersionConfig may copy
        /// versionStreamingConfig and LoadManifest reads versionConfig. A rejection in the chain
        /// stops the later steps.
        /// </summary>
        public IPromise Initialize()
        {
            return Promise.Sequence(LoadVersionConfigForSteamingAssets, LoadVersionConfig, LoadManifest);
        }

        /// <summary>
        /// Drops queued downloads, which then never start. It also removes cache entries whose
        /// promise is not yet resolved, so a later Load starts fresh. For resolved bundles it
        /// forwards to the bundle so that pending asset loads are dropped there.
        /// </summary>
        public void RemoveAllRequests()
        {
            lock (downloadQueueLock)
            {
                downloadQueue.Clear();
            }

            // Keys are collected first because removing from a Dictionary while enumerating it
            // throws.
            var keysRemoveLater = new List<string>();
            
            foreach (var pair in cachedBundles)
            {
                if (pair.Value.State != Statuses.Resolved)
                {
                    keysRemoveLater.Add(pair.Key);
                }
                else
                {
                    var loadedBundle = pair.Value.Result;

                    if (loadedBundle == null)
                    {
                        continue;
                    }
                    
                    loadedBundle.RemoveAllRequests();
                }
            }

            for (int i = 0; i < keysRemoveLater.Count; i++)
            {
                cachedBundles.Remove(keysRemoveLater[i]);
            }
        }
        
        /// <summary>
        /// Always resolves. On failure it only logs a warning, so Initialize continues and
        /// versionStreamingConfig stays null.
        /// </summary>
        private IPromise LoadVersionConfigForSteamingAssets()
        {
            var promise = new Promise();
            var filePathPromise = new Promise<AssetBundleVersionConfig>();

            var filePath = bundleConfig.GetStreamingBundleVersionConfigPath();
            // Passes true so this path is read with the WWW class rather than UnityWebRequest.
            startCoroutine.Invoke(DownloadVersionConfig(filePath, true, filePathPromise));
            
            filePathPromise.Then(
                (config) =>
                {
                    versionStreamingConfig = config;
                    promise.Resolve();
                },
                (ex) =>
                {
                    log.Warning($"Failed to load VersionConfigForSteamingAssets {ex}. This session will not use streaming assets!");
                    promise.Resolve();
                });
            
            return promise;
        }
        
        /// <summary>
        /// In streaming-only mode the streaming table doubles as the remote table. Otherwise the
        /// remote table is downloaded, and a failure rejects, which stops Initialize before
        /// LoadManifest runs.
        /// </summary>
        private IPromise LoadVersionConfig()
        {
            var promise = new Promise();

            if (bundleConfig.OnlyUseStreamingAssets)
            {
                promise.Resolve();
                versionConfig = versionStreamingConfig;
                return promise;
            }
            
            var filePathPromise = new Promise<AssetBundleVersionConfig>();
            var filePath = bundleConfig.GetBundleVersionConfigPath();
            startCoroutine.Invoke(DownloadVersionConfig(filePath, false, filePathPromise));
            
            filePathPromise.Then(
                (config) =>
                    {
                        versionConfig = config;
                        promise.Resolve();
                    },
                    promise.Reject );
            
            return promise;
        }

        /// <summary>
        /// Fetches the text at filePath and parses it with ParseFromServerResponse. On error it
        /// logs and rejects. The WWW branch detects errors through a non-empty error string, while
        /// the UnityWebRequest branch checks the network and HTTP error flags.
        /// </summary>
        private static IEnumerator DownloadVersionConfig(string filePath, bool useWWW, Promise<AssetBundleVersionConfig> promise)
        {
            if (useWWW)
            {
                var request = new WWW(filePath);

                yield return request;

                if (!string.IsNullOrEmpty(request.error))
                {
                    var message = "AssetBundleService - Can not download file: " + filePath;
                    
                    GGLog.LogError(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_VERSION_CONFIG_DOWNLOAD_FAILED, message, filePath, 0, request.error), LogMessageType.Assets);

                    promise.Reject(new Exception(message));
                }
                else
                {
                    promise.Resolve(AssetBundleVersionConfig.ParseFromServerResponse(request.text));
                }
            }
            else
            {
                var request = UnityWebRequest.Get(filePath);

                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    var message = "AssetBundleService - Can not download file: " + filePath;
                    
                    GGLog.LogError(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_VERSION_CONFIG_DOWNLOAD_FAILED, message, filePath, 0, request.error), LogMessageType.Assets);

                    promise.Reject(new Exception(message));
                }
                else
                {
                    promise.Resolve(AssetBundleVersionConfig.ParseFromServerResponse(request.downloadHandler.text));
                }
            }
        }

        /// <summary>
        /// The manifest is itself a versioned bundle listed in versionConfig under GetManifestName.
        /// Its AssetBundleManifest asset is read through LoadedAssetBundle.Get once the bundle
        /// arrives.
        /// </summary>
        private IPromise LoadManifest()
        {
            var resultPromise = new Promise();
            var assetBundlePromise = new Promise<ILoadedAssetBundle>();

            uint version;
            var manifestName = AssetBundleRuntimeConfiguration.GetManifestName();
            if (versionConfig.TryGetVersion(manifestName, out version))
            {
                var filePath = GetPath(manifestName, version, out var useStreamingAssets);
                // Started directly, bypassing cachedBundles and the download limit check, although
                // DownloadBundle still counts it in runningDownloads. If it fails,
                // DownloadBundle's cache removal does nothing because no entry exists.
                startCoroutine.Invoke(DownloadBundle(manifestName, filePath, version, useStreamingAssets, assetBundlePromise));       
            }
            else
            {
                
                var message = $"No version entry found for manifest with name '{manifestName}'!";
                
                GGLog.LogError(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_MANIFEST_VERSION_CONFIG_ENTRY_NOT_FOUND, message, manifestName, version), LogMessageType.Assets);

                resultPromise.Reject(new Exception(message));
                return resultPromise;
            }

            assetBundlePromise.Then(
                (bundle) =>
                {
                    bundle.Get<AssetBundleManifest>(AssetBundleRuntimeConfiguration.AssetBundleManifestName).Then(
                        (assetBundleManifest) =>
                        {
                            manifest = assetBundleManifest;
                            resultPromise.Resolve();
                        }, resultPromise.Reject);
                }
                , resultPromise.Reject);

            return resultPromise;
        }

        /// <summary>
        /// startBundleName is null for a caller's request and holds the root bundle's name during
        /// the recursive dependency walk.
        /// </summary>
        public IPromise<ILoadedAssetBundle> Load(string bundleName, string startBundleName = null)
        {
            uint version;

            Promise<ILoadedAssetBundle> bundlePromise;
            if (cachedBundles.TryGetValue(bundleName, out bundlePromise))
            {
                return bundlePromise;
            }
            
            bundlePromise = new Promise<ILoadedAssetBundle>();
            // Cached before any check, so a recursive call for this name during the dependency
            // walk receives this same promise instead of starting a second load.
            cachedBundles.Add(bundleName, bundlePromise);

            // A missing version entry removes the cache entry before rejecting, so a later call
            // can retry once the table has the entry.
            if (!versionConfig.TryGetVersion(bundleName, out version))
            {
                RemoveCachedBundlePromise(bundleName);
                
                var message = "AssetBundleLoader - Can not find a version entry for bundle: " + bundleName;
                
                GGLog.LogError(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_MANIFEST_VERSION_CONFIG_ENTRY_NOT_FOUND, message, bundleName, version), LogMessageType.Assets);

                bundlePromise.Reject(new Exception(message));
                return bundlePromise;
            }

            if (manifest == null)
            {
                var message = "The manifest is null, please check of you initialized the asset bundle system properly!";
                
                GGLog.LogError(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_MANIFEST_IS_NULL, message, bundleName, version), LogMessageType.Assets);

                RemoveCachedBundlePromise(bundleName);
                bundlePromise.Reject(new Exception(message));
                return bundlePromise;
            }
            // GetAllDependencies returns direct and indirect dependencies, so only the root call
            // expands them. For example, if A needs B and B needs C, Load("A") gets [B, C] and
            // calls Load with "A" as the start name for both. Load("B", "A") then skips this block
            // and downloads B directly.
            var dependencies = manifest.GetAllDependencies(bundleName);
            if (dependencies.Length > 0 && startBundleName == null)
            {
                if (startBundleName == null)
                {
                    startBundleName = bundleName;
                }
                
                var dependencyPromises = new List<IPromise<ILoadedAssetBundle>>(dependencies.Length);
                log.Log("AssetBundleLoader - Loading dependencies bundle: " + dependencies.Length);
				for (int i = 0; i < dependencies.Length; i++)
				{
					// A dependency equal to the root is skipped with a warning. Loading it would
					// return the root's own pending promise, and All would then wait on itself.
					if (dependencies[i] == startBundleName)
					{
                        var message = $"Circular dependency found, this result in unpredictable results. Bundle: {bundleName} Start bundle: {startBundleName}";
                        GGLog.LogWarning(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_LOADER_CIRCULAR_DEPENDENCY, message, bundleName, version), LogMessageType.Assets);
					}
					else
					{
						dependencyPromises.Add(Load(dependencies[i], startBundleName));
					}
				}

                // This bundle's download begins only after every dependency resolves. Each
                // dependency's ReferenceCount rises once for this dependent. If any dependency
                // rejects, this bundle's entry is removed and its promise is rejected with that
                // exception.
                Promise<ILoadedAssetBundle>.All(dependencyPromises.ToArray()).Then(
                    (list) =>
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            list[i].IncreaseRefCountFromDependency();
                        }

                        var filePath = GetPath(bundleName, version, out var useStreamingAssets);

                        var codeToExecute = DownloadBundle(bundleName, filePath, version, useStreamingAssets, bundlePromise);

                        lock (downloadQueueLock)
                        {
                            // Starts now while below the limit; otherwise it waits in the queue
                            // until a running DownloadBundle finishes.
                            if (runningDownloads < bundleConfig.MaxAllowedDownloads)
                            {
                                startCoroutine.Invoke(codeToExecute);
                            }
                            else
                            {
                                downloadQueue.Enqueue(codeToExecute);
                            }
                        }
                    },
                    exception =>
                    {
                        RemoveCachedBundlePromise(bundleName);
                        bundlePromise.Reject(exception);
                    });
            }
            else
            {
                // Taken by bundles without dependencies and by every call made from inside a
                // dependency walk.
                var filePath = GetPath(bundleName, version, out var useStreamingAssets);
                var codeToExecute = DownloadBundle(bundleName, filePath, version, useStreamingAssets, bundlePromise);

                if (runningDownloads < bundleConfig.MaxAllowedDownloads)
                {
                    startCoroutine.Invoke(codeToExecute);
                }
                else
                {
                    downloadQueue.Enqueue(codeToExecute);
                }
            }

			return bundlePromise;
        }

        /// <summary>
        /// The streaming copy is used only when the streaming table lists the bundle at exactly the
        /// requested version. For example, remote 5 with streaming 5 gives the streaming path, but
        /// remote 6 with streaming 5 gives GetBundlePath with version 6.
        /// </summary>
        private string GetPath(string bundleName, uint version, out bool useStreamingAssets)
        {
            useStreamingAssets = false;
            string filePath;
            uint vStreaming;
            if (versionStreamingConfig != null && versionStreamingConfig.TryGetVersion(bundleName, out vStreaming) && vStreaming == version)
            {
                filePath = bundleConfig.GetStreamingBundlePath(bundleName);
                useStreamingAssets = true;
            }
            else
            {
                filePath = bundleConfig.GetBundlePath(bundleName, version);
            }
            return filePath;
        }

        /// <summary>
        /// Marks itself as running, loads the bundle from a local file or by web request, and
        /// settles resultPromise with a new LoadedAssetBundle or an exception. It then lowers the
        /// count and starts at most one queued download.
        /// </summary>
        private IEnumerator DownloadBundle(string bundleName, string path, uint version, bool useStreamingAssets, Promise<ILoadedAssetBundle> resultPromise)
        {
            lock (downloadQueueLock)
            {
                runningDownloads++;
            }
            // With this local fixed at false, useStreamingAssets alone selects the branch.
            bool iosWorkaround = false;
            if (useStreamingAssets && !iosWorkaround)
            {
                var request = AssetBundle.LoadFromFileAsync(path);
                yield return request;

                // asset bundle from streaming assets requires extra steps to check if loaded correctly compared to www
                if (request.isDone && request.assetBundle != null)
                {
                    var bundle = request.assetBundle;
                    var loadedAssetBundle = new LoadedAssetBundle(bundle, startCoroutine, version); 
                    resultPromise.Resolve(loadedAssetBundle);
                }
                else
                {
                    // Removing the entry before rejecting lets a later Load request the bundle
                    // again.
                    RemoveCachedBundlePromise(bundleName);
                    
                    var message = $"Can not load asset bundle at {path} with version {version} from streaming assets!";
                    GGLog.LogError(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_LOAD_FROM_STREAMING_FAILED, message, bundleName, version), LogMessageType.Assets);
                    resultPromise.Reject(new Exception(message));
                }
            }
            else
            {
                // Unity caches the download keyed by URL and version, so an unchanged version can
                // be served from the cache. A crc of 0 skips the CRC check.
                using (var download = UnityWebRequestAssetBundle.GetAssetBundle(path, version, 0))
			    {
				    yield return download.SendWebRequest();

				    if (download.isNetworkError || download.isHttpError)
				    {
                        RemoveCachedBundlePromise(bundleName);
                        
                        var message = $"Can not load asset bundle at {path} with version {version}!";
                        GGLog.LogError(new AssetBundleLogVO(GGIDs.ASSETBUNDLE_DOWNLOAD_FAILED, message, bundleName, version, download.error), LogMessageType.Assets);
                        resultPromise.Reject(new Exception(message));
				    }
				    else
				    {
					    var bundle = ((DownloadHandlerAssetBundle)download.downloadHandler).assetBundle;
                        var loadedAssetBundle = new LoadedAssetBundle(bundle, startCoroutine, version);
					    resultPromise.Resolve(loadedAssetBundle);
				    }
                }
            }
            
            // The queued coroutine is taken under the lock but started outside it. One finished
            // download releases exactly one waiting download.
            IEnumerator nextDownload = null;
            lock (downloadQueueLock)
            {
                runningDownloads--;
                if (downloadQueue.Count > 0)
                {
                    nextDownload = downloadQueue.Dequeue();
                }
            }
			
            if(nextDownload != null)
		    {
			    startCoroutine.Invoke(nextDownload); 
		    }            
        }

        /// <summary>
        /// Unloads the bundle and its loaded objects only when the cached promise already has a
        /// result, then forgets the entry in either case. Names that are not cached are ignored.
        /// </summary>
        public void Unload(string bundleName)
        {
            Promise<ILoadedAssetBundle> bundle;

            if (cachedBundles.TryGetValue(bundleName, out bundle) && bundle != null)
            {
                if (bundle.Result != null)
                {
                    bundle.Result.UnloadAll();
                }

                RemoveCachedBundlePromise(bundleName);
            }
        }

        private void RemoveCachedBundlePromise(string bundleName)
        {
            // Does nothing when no entry exists, which the manifest download path relies on
            // because it never caches its promise.
            if (cachedBundles.ContainsKey(bundleName))
            {
                cachedBundles.Remove(bundleName);
            }
        }
    }
}
