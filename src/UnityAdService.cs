/*
 * Serves rewarded video through Unity Ads using a placement id and the app id passed in at
 * construction. Initialize only starts the SDK, and readiness needs both initialization and a
 * ready placement. ShowRewardedVideo pauses audio until the SDK's result callback. That callback
 * resumes audio and maps Finished to success, and Skipped or Failed to failure.
 */
namespace PELSALIA.AoK
{
    using System;
    using UnityEngine;
    using UnityEngine.Advertisements;

    public class UnityAdService : IMediationAdService
    {
        private readonly string placementId;
        private readonly string advertisementConfigUnityAppId;

        public UnityAdService(string placementId, string advertisementConfigUnityAppId)
        {
            this.placementId = placementId;
            this.advertisementConfigUnityAppId = advertisementConfigUnityAppId;
        }

        public void Initialize()
        {
            Advertisement.Initialize(advertisementConfigUnityAppId);
        }

        public bool IsVideoAdReadyToShow => IsInitialized && Advertisement.IsReady(placementId);

        public bool IsInitialized => Advertisement.isInitialized;

        /// <summary>
        /// Personalisation is always reported as unsupported, and any assigned value is ignored.
        /// </summary>
        public PersonalisedAdStatus PersonalisedAdsStatus { get { return PersonalisedAdStatus.Unsupported; } set { } }

        public void ShowRewardedVideo(Action successCallback = null, Action failCallback = null)
        {
            // Audio is paused before the show and resumed inside every result branch of the
            // callback below.
            AudioListener.pause = true;
            var options = new ShowOptions
            {
                resultCallback = result =>
                {
                    AudioListener.pause = false;
                    switch (result)
                    {
                        case ShowResult.Finished:
                            successCallback.Dispatch();
                            break;
                        case ShowResult.Skipped:
                            failCallback.Dispatch();
                            break;
                        case ShowResult.Failed:
                            failCallback.Dispatch();
                            break;
                    }
                }
            };
            Advertisement.Show(placementId, options);
        }

        public void ShowTestSuite() { }
    }
}
