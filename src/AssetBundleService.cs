/*
 * Exposes a static front end that resolves assets by name to the asset bundle containing them and
 * loads them through an AssetBundleLoader. Initialize must run first. It stores the configuration,
 * coroutine starter and log, awaits the loader's own initialization, then loads the mapping bundle
 * and keeps its name-to-bundle dictionary. Every lookup, preload and unload by asset name reads
 * that dictionary, so calling them before Initialize finishes throws a NullReferenceException.
 * IsInitzialized and the Initzialized event report when that point has been reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Networking;

namespace PELSALIA.AoK
{
    public static class AssetBundleService
    {
        static Func<IEnumerator, Coroutine> startCoroutine;
        static AssetBundleLogSetup         Log;
        static AssetBundleRuntimeConfiguration bundleConfig;
        static IAssetBundleLoader          bundleLoader;
        static Dictionary<string, string>      assetMapping;
        const string                           kAssetBundleServerRunningEditorPrefKey = "kAssetBundleServerRunningEditorPrefKey";

        public static event Action Initzialized;
        public static bool         IsInitzialized;

        [PublicAPI]
        public static async Task Initialize( AssetBundleRuntimeConfiguration bundleConfiguration
                                           , Func<IEnumerator, Coroutine>    startCoroutineFunc
                                           , AssetBundleLogSetup             log )
        {
            startCoroutine = startCoroutineFunc;
            Log            = log;
            bundleConfig   = bundleConfiguration;

            // The loader must be ready before LoadMapping, because the mapping itself is loaded
            // through it.
            await InitializeBundleLoader();
            await LoadMapping();

            // Runs only when both awaits complete without throwing. A failure propagates out of
            // the returned task, and the flag stays false.
            OnInitzialied();
        }


        static void OnInitzialied() { IsInitzialized = true; Initzialized.Dispatch(); }

        [PublicAPI]
        public static bool IsDefined( string assetName ) => assetMapping.ContainsKey( assetName );

        [PublicAPI]
        public static IPromise<T> Get<T>( string assetName ) where T : UnityEngine.Object
        {
            Promise<T> toResolve = new Promise<T>();
            Get( assetName, toResolve );
            return toResolve;
        }


        /// <summary>
        /// Bridges the task-based lookup to the promise. Every exception, including a null or empty
        /// name or an unmapped asset, becomes a rejection instead of escaping this async void
        /// method.
        /// </summary>
        static async void Get<T>( string assetName, Promise<T> toResolve ) where T : UnityEngine.Object
        {
            T result;

            try
            {
                result = await GetAssetByName<T>( assetName );
            }
            catch ( Exception error )
            {
                toResolve.Reject( error );
                return;
            }

            toResolve.Resolve( result );
        }

        static async Task<T> GetAssetByName<T>( string assetName ) where T : UnityEngine.Object
        {
            if ( string.IsNullOrEmpty( assetName ) )
                throw new Exception( "Your passed asset name was null or empty!" );

            if ( assetMapping.TryGetValue( assetName, out var bundleName ) )
            {
                var bundle      = await bundleLoader.Load( bundleName, null );
                var loadedAsset = await bundle.Get<T>( assetName );
                return loadedAsset;
            }

            // Error code 5009 is logged before throwing, so an unmapped name shows up in the log
            // even when the promise rejection is ignored.
            var errorText = string.Format( "The requested asset {0} of type {1} is not assigned to an asset bundle.", assetName, typeof( T ).Name );
            GGLog.LogError( new AssetBundleLogVO( 5009, errorText, assetName, 0u, null ), LogMessageType.Assets );
            throw new ArgumentException( errorText );
        }


        [PublicAPI]
        public static void RemoveAllRequests() { bundleLoader.RemoveAllRequests(); }

        [PublicAPI]
        public static async Task PreloadBundle( string bundleName )
        {
            await bundleLoader.Load( bundleName, null );
        }

        [PublicAPI]
        public static async Task PreloadBundleOfAssets( params string[] assetNames )
        {
            // Several assets in one bundle add it only once, so each bundle is loaded once and in
            // turn. Names missing from the mapping are skipped without an error.
            HashSet<string> bundlesToPreload = new HashSet<string>();
            foreach ( string asset in assetNames )
            {
                if ( assetMapping.TryGetValue( asset, out string bundle ) )
                    bundlesToPreload.Add( bundle );
            }

            foreach ( string bundle in bundlesToPreload ) 
            {
                await bundleLoader.Load( bundle, null );
            }
        }

        static async Task InitializeBundleLoader()
        {
            bundleLoader = new AssetBundleLoader( bundleConfig, startCoroutine, Log );
            await bundleLoader.Initialize();
        }

        static async Task LoadMapping()
        {
            var bundle = bundleConfig.AssetMappingBundleName;

            AssetBundleService.Log.Log( "AssetBundleLoader - Load Mapping: " + bundle );
            var loadedBundle = await bundleLoader.Load( bundle, null );
            // The mapping asset is looked up by the same lowercased name as its bundle, so the
            // bundle and the asset must share that name.
            var config       = await loadedBundle.Get<AssetBundleMapping>( bundleConfig.AssetMappingBundleName );

            assetMapping = config.Dict;
        }

        [PublicAPI]
        public static void UnloadBundle( string bundleName ) { bundleLoader.Unload( bundleName ); }

        [PublicAPI]
        public static void UnloadBundleOfAsset( string assetName )
        {
            // Unmapped names are ignored here, unlike in GetAssetByName, which logs and throws.
            if (assetMapping.TryGetValue(assetName, out var bundleName))
            {
                bundleLoader.Unload(bundleName);
            }
        }


        [PublicAPI]
        public static string GetDownloadURL() => bundleConfig.DownloadRoot;
    }
}
