using Core;



using System;

using System.Collections.Generic;

using System.Linq;

using System.Threading.Tasks;





using PELSALIA.AoK.Generated;

using UnityEngine;



using Localize = Core.Localization.Localize;



namespace PELSALIA.AoK

{

    /// <summary>

    /// <para>The <see cref="AIsoGameState"/> is a special state that implies

    /// switching the scene to another isometric scene. </para>

    /// </summary>

    public abstract class AIsoGameState : AppStateService.AAppState

    {

        /// <summary>
        /// An empty list is paired with IsAccessibleFromAnyState, which allows entry from any
        /// state.
        /// </summary>
        private static readonly Type[] validTransitionStates = new Type[0];



        private readonly Promise stateChangePromise;



        /// <summary>

        /// The Farm Scene which must loaded by the state. Which Scene to load must be defined per inherited state

        /// </summary>

        protected abstract SceneType Scene { get; }



        /// <summary>
        /// The caller's promise settles when loading finishes or fails. It is separate from the
        /// promise Enter returns.
        /// </summary>
        protected AIsoGameState(Promise promise)

        {

            stateChangePromise = promise;

        }



        public override Type[] ValidTransitionStates => validTransitionStates;



        public override bool IsAccessibleFromAnyState => true;



        private static float SceneFadeDuration => 0.25f;



        /// <summary>

        /// <para><b>Note!</b> This method will called automatically by the state logic.</para>

        /// Loads the scene and the related content.

        /// </summary>

        /// <param name="previousState">The state we were before - not used here!</param>

        public override Promise Enter(AppStateService.AAppState previousState)

        {

            // Loading switches to high priority and forced-sync bundles. LoadingComplete, the
            // failure handler and the already-loaded branch reset these.
            Application.backgroundLoadingPriority = ThreadPriority.High;

            LoadedAssetBundle.ForceSync           = true;



            Promise asyncToSync = new Promise();



            // If the scene is already loaded, everything is skipped and the state change completes
            // at once.
            if (Scene != LoadingService.CurrentScene)

            {

                // The steps run in order. The loading screen covers the scene before content is
                // unloaded, new content loads before the scene itself, and the screen hides last.
                Promise.Sequence(

                    PreloadingScene,

                    UnloadingContent,

                    LoadingContent,

                    LoadingScene,

                    PostloadingScene

                ).Then(() =>

                {

                    LoadingComplete();



                    asyncToSync.Resolve();

                }, exception =>

                {

                    // On failure the loading settings are reset and both promises reject.
                    Application.backgroundLoadingPriority = ThreadPriority.Normal;
                    LoadedAssetBundle.ForceSync           = false;
                    stateChangePromise.Reject(exception);
                    asyncToSync.Reject(exception);

                    NetworkService.EndConnectProcess(false);

                    GGLog.LogError(exception.ToString(), LogMessageType.States);

                });

            }

            else

            {

                Application.backgroundLoadingPriority = ThreadPriority.Normal;
                LoadedAssetBundle.ForceSync           = false;
                LoadingService.SetCurrentState(InitializationStep.Done);

                NetworkService.EndConnectProcess(true);



                stateChangePromise.Resolve();

                asyncToSync.Resolve();

            }



            return asyncToSync;

        }



        /// <summary>

        /// Sets the loading screen from the currently loaded scene to the new scene.

        /// </summary>

        protected virtual IPromise PreloadingScene()

        {

            if (Configurations.FarmAssetConfiguration.TryGetSceneConfiguration(Scene, out var farmLoadingData))

            {

                return Promise.Sequence(

                    () => LoadingService.ShowLoading(SceneFadeDuration, farmLoadingData.TopColor, farmLoadingData.BottomColor),

                    () => LoadingService.LoadScene(SceneType.Loading));

            }



            GGLog.LogError("There is no configuration for the scene " + Scene, LogMessageType.Loading);

            // A missing configuration returns a null promise to the sequence.
            return default;

        }



        /// <summary>

        /// Unloads the content of the current scene

        /// </summary>

        protected virtual IPromise UnloadingContent()

        {

            var   promise       = new Promise();

            var   loadingBundle = new string[0];

            var   loadingAssets = new string[0];



            IndicatorService.DeactivateAllIndicator();

            ParticleService.HideAllParticles();



            if (Configurations.FarmAssetConfiguration.TryGetSceneConfiguration(Scene, out var farmLoadingData))

            {

                loadingBundle = farmLoadingData.LoadBundles;

                loadingAssets = farmLoadingData.LoadAssets;

            }



            // Nothing is unloaded when the current scene has no configuration.
            if (Configurations.FarmAssetConfiguration.TryGetSceneConfiguration(LoadingService.CurrentScene, out var unloadingFarmData))

            {

                // Bundles that the target scene also loads are kept. For example, unloading {A,B}
                // while loading {B} unloads only A.
                UnloadBundles(GetPossibleUnloadAssets(loadingBundle, unloadingFarmData.UnloadBundles));

                UnloadAssets(GetPossibleUnloadAssets(loadingAssets, unloadingFarmData.UnloadAssets));

            }



            promise.Resolve();

            return promise;

        }



        private static void UnloadBundles(IList<string> bundleNames)

        {

            var length = bundleNames.Count;

            for (int i = 0; i < length; i++)

            {

                AssetBundleService.UnloadBundle(bundleNames[i]);

            }

        }



        private static void UnloadAssets(IList<string> assetNames)

        {

            var length = assetNames.Count;

            for (int i = 0; i < length; i++)

            {

                AssetBundleService.UnloadBundleOfAsset(assetNames[i]);

            }

        }



        /// <summary>
        /// All bundles preload in parallel, and the task fails if any preload fails.
        /// </summary>
        private static async Task LoadBundles(IList<string> bundleNames)

        {

            var length = bundleNames.Count;

            var tasks  = new Task[length];



            for (int i = 0; i < length; i++)

            {

                tasks[i] = AssetBundleService.PreloadBundle(bundleNames[i]);

            }



            await Task.WhenAll(tasks);

        }



        private static async Task LoadAssets(IList<string> assetNames)

        {

            var length = assetNames.Count;

            var tasks  = new Task[length];



            for (int i = 0; i < length; i++)

            {

                // Each asset gets its own preload call, so they run in parallel.
                tasks[i] = AssetBundleService.PreloadBundleOfAssets(new[] {assetNames[i]});

            }



            await Task.WhenAll(tasks);

        }



        /// <summary>
        /// This returns the unload entries absent from the loading list, keeping duplicates and
        /// order. The cost is O(n·m).
        /// </summary>
        private static List<string> GetPossibleUnloadAssets(IReadOnlyList<string> loadingAssets, IReadOnlyList<string> unloadAssets)

        {

            var names          = new List<string>();

            var unloadingCount = unloadAssets.Count;

            var loadingCount   = loadingAssets.Count;

            for (int i = 0; i < unloadingCount; i++)

            {

                var unloadAsset = unloadAssets[i];

                bool canBeUnloaded = true;



                for (int j = 0; j < loadingCount; j++)

                {

                    var loadingAsset = loadingAssets[j];

                    if (loadingAsset == unloadAsset)

                    {

                        canBeUnloaded = false;

                        break;

                    }

                }



                if (canBeUnloaded)

                {

                    names.Add(unloadAsset);

                }

            }



            return names;

        }



        /// <summary>

        /// Loads the assetbundles ass well as related content from loading service

        /// </summary>

        protected virtual IPromise LoadingContent()

        {

            var loadingBundle = new string[0];

            var loadingAssets = new string[0];



            if (Configurations.FarmAssetConfiguration.TryGetSceneConfiguration(Scene, out var farmLoadingData))

            {

                loadingBundle   = farmLoadingData.LoadBundles;

                loadingAssets   = farmLoadingData.LoadAssets;

            }



            var promise = new Promise();

            LoadingContent(loadingBundle, loadingAssets, promise);

            return promise;

        }



        /// <summary>
        /// This is async void, so exceptions must be caught here and passed to the promise, or they
        /// would escape unobserved.
        /// </summary>
        private static async void LoadingContent(IList<string> bundlesToLoad, IList<string> assetsToLoad, Promise toResolve)

        {

            try

            {

                // Bundles load fully before assets start.
                await LoadBundles(bundlesToLoad);

                await LoadAssets(assetsToLoad);

                toResolve.Resolve();

            }

            catch (Exception ex)

            {

                toResolve.Reject(ex);

            }

        }



        /// <summary>

        /// Loads the scene by name of the scene to load from balancing.

        /// </summary>

        protected virtual IPromise LoadingScene()

        {

            return LoadingService.LoadScene(Scene);

        }



        /// <summary>

        /// Hides the loading screen

        /// </summary>

        protected virtual IPromise PostloadingScene()

        {

            if (Configurations.FarmAssetConfiguration.TryGetSceneConfiguration(Scene, out var configuration))

            {

                return LoadingService.HideLoading(SceneFadeDuration, configuration.TopColor, configuration.BottomColor);

            }



            GGLog.LogError("There is no configuration for the scene " + Scene, LogMessageType.Loading);

            // A missing configuration returns a null promise to the sequence, the same as in
            // PreloadingScene.
            return default;

        }



        /// <summary>

        /// Called when all asset loading completed

        /// </summary>

        protected virtual void LoadingComplete()

        {

            Application.backgroundLoadingPriority = ThreadPriority.Normal;

            LoadedAssetBundle.ForceSync           = false;

            stateChangePromise.Resolve();

        }



        /// <summary>

        /// <para><b>Note!</b> This method will called automatically by the state logic.</para>

        /// Exits the state

        /// </summary>

        /// <param name="nextState">The state we will enter next - not used here!</param>

        /// <returns></returns>

        public override Promise Exit(AppStateService.AAppState nextState)

        {

            var promise = new Promise();

            promise.Resolve();

            return promise;

        }

    }

}
