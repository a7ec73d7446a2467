/*
 * An ad service that shows nothing. Readiness and initialization both equal the constructor flag,
 * and ShowRewardedVideo reports success immediately without any ad.
 */
namespace PELSALIA.AoK
{
    using System;

    public class EmptyMediationAdService : IMediationAdService
    {
        public EmptyMediationAdService(bool shouldAlwaysSucceed)
        {
            IsVideoAdReadyToShow = shouldAlwaysSucceed;
        }

        public void Initialize() { }

        public bool IsVideoAdReadyToShow { get; }

        public bool IsInitialized
        {
            get { return IsVideoAdReadyToShow; }
        }

        /// <summary>
        /// Personalisation is always reported as unsupported, and any assigned value is ignored.
        /// </summary>
        public PersonalisedAdStatus PersonalisedAdsStatus { get { return PersonalisedAdStatus.Unsupported; } set { } }

        public void ShowRewardedVideo(Action successCallback = null, Action failCallback = null)
        {
            successCallback.Dispatch();
        }

        public void ShowTestSuite() { }
    }
}
