/*
 * Static front for rewarded video ads. InitializeAdvertisementService builds one
 * IMediationAdService based on the configured override and initializes it, and later calls return
 * at once while that instance exists. Every other member forwards to that shared instance and
 * dereferences it, so none of them may run before initialization. A successful view always reports
 * to AppsFlyerService, and any caller callback runs after that.
 */
namespace PELSALIA.AoK
{
    using System;

    public static class AdvertisementService
    {
        public enum MediationAdsToForce
        {
            NoForcing = 0,
            NoAds,
            UnityAds,
            FairbidMediation
        }

        /// <summary>
        /// Every successful view ends up here, whether or not the caller passed a success callback
        /// of its own.
        /// </summary>
        private static readonly Action onAdWatchedSuccessWhenNoCallback = AppsFlyerService.OnAdWatched;

        private static IMediationAdService mediationAdService;

        public static IPromise InitializeAdvertisementService()
        {
            // The service is created only once. A second call resolves immediately without
            // building or initializing anything.
            if (mediationAdService != null)
            {
                return Promise.Resolved();
            }

            switch (Configurations.AdvertisementConfig.ForceAdService)
            {
                case MediationAdsToForce.NoForcing:
                    mediationAdService = CreateNonForcedMediationAdService();
                    break;
                case MediationAdsToForce.UnityAds:
                    mediationAdService = CreateUnityAdService();
                    break;
                case MediationAdsToForce.FairbidMediation:
                    mediationAdService = CreateFyberMediationAdService();
                    break;
                // NoAds and unmatched values get an empty service built with false. It reports not
                // initialized and not ready, so ShowRewardedVideo takes its fail path.
                default:
                    mediationAdService = new EmptyMediationAdService(false);
                    break;
            }

            mediationAdService.Initialize();
            return Promise.Resolved();
        }

        private static FyberMediationAdService CreateFyberMediationAdService()
        {
            return new FyberMediationAdService(Configurations.AdvertisementConfig.PublisherId);
        }

        /// <summary>
        /// With no forcing, this yields the same Fyber-based service as forcing FairbidMediation.
        /// </summary>
        private static IMediationAdService CreateNonForcedMediationAdService()
        {
            IMediationAdService mediationAdService = CreateFyberMediationAdService();
            return mediationAdService;
        }

        private static UnityAdService CreateUnityAdService()
        {
            return new UnityAdService(Configurations.AdvertisementConfig.InEditorUnityVideoAdPlacementId, Configurations.AdvertisementConfig.UnityAppId);
        }

        public static void ShowRewardedVideo(Action successCallback = null, Action failCallback = null)
        {
            // If no video is ready, only failCallback is dispatched and the underlying service is
            // never asked to show.
            if (!IsVideoReadyToShow())
            {
                failCallback.Dispatch();
                return;
            }

            // Example: if the caller passes S, the service gets a lambda that reports to AppsFlyer
            // first and then runs S. If there is no S, it gets the AppsFlyer handler directly.
            Action wrappingCallback = successCallback != null
                ? new Action(
                    () =>
                    {
                        onAdWatchedSuccessWhenNoCallback.Dispatch();
                        successCallback.Dispatch();
                    })
                : onAdWatchedSuccessWhenNoCallback;
            mediationAdService.ShowRewardedVideo(wrappingCallback, failCallback);
        }

        public static bool IsVideoReadyToShow()
        {
            // Short-circuiting checks IsInitialized before asking for readiness. IsSupported is
            // fixed at true.
            return IsSupported && IsInitialized && mediationAdService.IsVideoAdReadyToShow;
        }

        public static bool IsSupported { get { return true; } }

        public static bool IsInitialized { get { return mediationAdService.IsInitialized; } }

        public static PersonalisedAdStatus PersonalisedAdsStatus
        {
            get { return mediationAdService.PersonalisedAdsStatus; }
            set { mediationAdService.PersonalisedAdsStatus = value; }
        }

        public static void ShowTestSuite()
        {
            mediationAdService.ShowTestSuite();
        }
    }
}
