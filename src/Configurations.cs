/*
 * Loads a fixed set of configuration assets from asset bundles into static fields that the rest of
 * the game reads. Initialize marks the loading step, then starts eight ScriptableObject lookups in
 * parallel through AssetBundleService, and each lookup stores its asset in the matching field as
 * soon as it arrives. The returned promise resolves once all eight lookups have finished and is
 * rejected if any of them fails. Game must already hold a value before Initialize runs, because
 * its GameName selects which runtime configuration asset is fetched.
 */
using PELSALIA.AoK;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class Configurations
    {
        /// <summary>
        /// Initialize does not assign AsssetBundle, Device, Game, MiniLoca or
        /// AppsFlyerConfiguration; of these it only reads Game.
        /// </summary>
        public static AssetBundleRuntimeConfiguration AsssetBundle;
        public static DeviceConfiguration Device;
        public static GameConfiguration Game;

        public static TextAsset[] MiniLoca;

        public static AppsFlyerConfiguration AppsFlyerConfiguration;
        public static PreviewSetupConfiguration PreviewConfiguration;
        public static GameRuntimeConfiguration GameRuntimeConfiguration;
        public static FarmAssetConfiguration FarmAssetConfiguration;

        public static ActionButtonDefinition ActionButtonDefinition;
        public static CitizenSpawnPointDefinition CitizenSpawnPointDefinition;
        public static AdvertisementConfiguration AdvertisementConfig;
        public static EmailConfiguration EmailConfiguration;
        public static ABTestConfiguration AbTestConfiguration;

        public static IPromise Initialize()
        {
            Promise promise = new();
            LoadingService.SetCurrentState(InitializationStep.Configurations);
            
            // Each Then casts with as, so an asset of the wrong type leaves its field null instead
            // of throwing. A failed lookup passes its error to promise.Reject.
            Promise<ScriptableObject>.All(
                AssetBundleService
                    .Get<ScriptableObject>("PreviewSetupConfiguration")
                    .Then(asset => PreviewConfiguration = asset as PreviewSetupConfiguration, promise.Reject),

                AssetBundleService
                    .Get<ScriptableObject>(Game.GameName + "RuntimeConfiguration")
                    .Then(asset => GameRuntimeConfiguration = asset as GameRuntimeConfiguration, promise.Reject),

                AssetBundleService
                    .Get<ScriptableObject>("FarmAssetConfiguration")
                    .Then(asset => FarmAssetConfiguration = asset as FarmAssetConfiguration, promise.Reject),

                AssetBundleService
                    .Get<ScriptableObject>("ActionButtonDefinition")
                    .Then(asset => ActionButtonDefinition = asset as ActionButtonDefinition, promise.Reject),

                AssetBundleService
                    .Get<ScriptableObject>("CitizenSpawnPointDefinition")
                    .Then(asset => CitizenSpawnPointDefinition = asset as CitizenSpawnPointDefinition, promise.Reject),

                AssetBundleService
                    .Get<ScriptableObject>("AdvertisementConfiguration")
                    .Then(asset => AdvertisementConfig = asset as AdvertisementConfiguration, promise.Reject),

                AssetBundleService
                    .Get<ScriptableObject>("EmailConfiguration")
                    .Then(asset => EmailConfiguration = asset as EmailConfiguration, promise.Reject),

                AssetBundleService
                    .Get<ScriptableObject>("ABTestConfiguration")
                    .Then(asset => AbTestConfiguration = asset as ABTestConfiguration, promise.Reject)
            ).Then(list =>
                {
                    // The result list is ignored because every asset was already stored by its own
                    // Then callback.
                    promise.Resolve();
                }, promise.Reject);

            return promise;
        }
    }
}
