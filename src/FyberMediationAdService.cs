/*
 * Serves rewarded video through the Heyzap mediation SDK. Initialize sets an empty network
 * listener, starts the SDK with the publisher id, turns unstated consent into accepted, registers
 * the display listener and prefetches a video. ShowRewardedVideo stores the caller's callbacks,
 * and later SDK display events run at most one of them and clear both. Consent is persisted in
 * PlayerPrefs and pushed to the SDK on each write.
 */
namespace PELSALIA.AoK
{
    using System;
    using Heyzap;
    using UnityEngine;

    public class FyberMediationAdService : IMediationAdService
    {
        /// <summary>
        /// Stored as ints in PlayerPrefs. A missing key reads 0, which is NotGiven.
        /// </summary>
        private enum GdprConsent
        {
            NotGiven = 0,
            NotGivenButRejected = 1,
            GivenAndRejected = 2,
            GivenAndAccepted = 3
        }

        private readonly string publisherId;

        /// <summary>
        /// Only one pending pair is held, and each ShowRewardedVideo call overwrites it.
        /// </summary>
        private Action lastSuccessCallback;
        private Action lastFailCallback;

        /// <summary>
        /// Changing this key makes previously stored consent unreadable, so every player would
        /// start again at NotGiven.
        /// </summary>
        private const string kGdprPlayerPrefsKey = "gdpr_consent_stated_v2.24";

        private static HeyzapAds.NetworkCallbackListener DefaultNetworkCallbackListener = NetworkCallbackListener;

        public FyberMediationAdService(string publisherId)
        {
            this.publisherId = publisherId;
        }

        public void Initialize()
        {
            int adOptions = 0;
            HeyzapAds.SetNetworkCallbackListener(DefaultNetworkCallbackListener);
            HeyzapAds.Start(this.publisherId, adOptions);

            GdprConsent currentConsent = CurrentGdprConsent;
            // NotGiven (0) and NotGivenButRejected (1) become GivenAndAccepted, which stores 3 and
            // calls SetGdprConsent(true). An already stored GivenAndRejected is left as is, and no
            // SDK consent call is made for it here.
            if (currentConsent == GdprConsent.NotGiven || currentConsent == GdprConsent.NotGivenButRejected)
            {
                CurrentGdprConsent = GdprConsent.GivenAndAccepted;
            }

            // The display listener is registered before the prefetch, so events from that fetch
            // reach OnAdSdkStatusChanged.
            HZIncentivizedAd.AdDisplayListener listener = OnAdSdkStatusChanged;
            HZIncentivizedAd.SetDisplayListener(listener);

            // Fetch a video ahead-of-time so it's ready when it's available
            HZIncentivizedAd.Fetch();

            // Set after all setup calls, whatever the SDK later reports.
            IsInitialized = true;
        }

        private static GdprConsent CurrentGdprConsent
        {
            get { return (GdprConsent) UnityEngine.PlayerPrefs.GetInt(kGdprPlayerPrefsKey); }
            set
            {
                // The value is stored first. NotGiven is only stored, and the other values also
                // update the SDK.
                UnityEngine.PlayerPrefs.SetInt(kGdprPlayerPrefsKey, (int) value);
                switch (value)
                {
                    case GdprConsent.NotGiven:
                        break; // Do nothing
                    case GdprConsent.NotGivenButRejected:
                        Heyzap.HeyzapAds.SetGdprConsent(false);
                        break;
                    case GdprConsent.GivenAndRejected:
                        Heyzap.HeyzapAds.SetGdprConsent(false);
                        break;
                    case GdprConsent.GivenAndAccepted:
                        Heyzap.HeyzapAds.SetGdprConsent(true);
                        break;
                }
            }
        }

        public bool IsVideoAdReadyToShow => HZIncentivizedAd.IsAvailable();

        public bool IsInitialized { get; private set; }

        public PersonalisedAdStatus PersonalisedAdsStatus
        {
            get
            {
                // Only GivenAndAccepted counts as active.
                switch (CurrentGdprConsent)
                {
                    case GdprConsent.GivenAndAccepted:
                        return PersonalisedAdStatus.Active;
                    default:
                        return PersonalisedAdStatus.Inactive;
                }
            }

            set
            {
                // Every value other than Active, such as Inactive or Unsupported, records
                // GivenAndRejected.
                switch (value)
                {
                    case PersonalisedAdStatus.Active:
                        CurrentGdprConsent = GdprConsent.GivenAndAccepted;
                        break;
                    default:
                        CurrentGdprConsent = GdprConsent.GivenAndRejected;
                        break;
                }
            }
        }

        public void ShowRewardedVideo(Action successCallback = null, Action failCallback = null)
        {
            lastSuccessCallback = successCallback;
            lastFailCallback = failCallback;
            HZIncentivizedAd.Show();
        }

        public void ShowTestSuite()
        {
            HeyzapAds.ShowMediationTestSuite();
        }

        /// <summary>
        /// Only "failed", "incentivized_result_complete" and "incentivized_result_incomplete" run
        /// callbacks. The audio events pause and resume the global AudioListener, and the other
        /// states do nothing.
        /// </summary>
        private void OnAdSdkStatusChanged(string adState, string adTag)
        {
            if (adState.Equals("show"))
            {
            }

            if (adState.Equals("hide"))
            {
            }

            if (adState.Equals("click"))
            {
            }

            if (adState.Equals("failed"))
            {
                CallFailureCallback();
            }

            if (adState.Equals("available"))
            {
            }

            if (adState.Equals("fetch_failed"))
            {
            }

            if (adState.Equals("audio_starting"))
            {
                UnityEngine.AudioListener.pause = true;
            }

            if (adState.Equals("audio_finished"))
            {
                UnityEngine.AudioListener.pause = false;
            }

            if (adState.Equals("incentivized_result_complete"))
            {
                CallSuccessCallback();
            }

            if (adState.Equals("incentivized_result_incomplete"))
            {
                CallFailureCallback();
            }
        }

        private void CallSuccessCallback()
        {
            // The callback is copied and both fields cleared before dispatch. That way a callback
            // that starts another show keeps its newly stored callbacks instead of having them
            // wiped.
            Action success = lastSuccessCallback;
            lastSuccessCallback = null;
            lastFailCallback = null;
            success.Dispatch();
        }

        private void CallFailureCallback()
        {
            Action fail = lastFailCallback;
            lastSuccessCallback = null;
            lastFailCallback = null;
            fail.Dispatch();
        }

        private static void NetworkCallbackListener(string network, string callback)
        {
        }
    }
}
