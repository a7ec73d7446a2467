// Stand-in for the ad SDKs (UnityEngine.Advertisements, Heyzap): every ad is available and is
// reported as watched to the end, asynchronously on the player loop.
using System;
using Stubs.Sdk;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool isSupported => true;
        public static bool isShowing { get; private set; }

        /// <summary>
        /// Here initialization is immediate and gameId and testMode are ignored, whereas Unity Ads
        /// initializes asynchronously and sets isInitialized only later.
        /// </summary>
        public static void Initialize(string gameId, bool testMode = false) => isInitialized = true;
        public static bool IsReady(string placementId = null) => isInitialized;

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            isShowing = true;
            LocalUser.Post(() =>
            {
                isShowing = false;
                showOptions?.resultCallback?.Invoke(isInitialized ? ShowResult.Finished : ShowResult.Failed);
            });
        }
    }
}

namespace Heyzap
{
    public static class HeyzapAds
    {
        public delegate void NetworkCallbackListener(string network, string callback);

        private static NetworkCallbackListener networkListener;
        public static bool Started { get; private set; }

        private static string publisherId;
        public static void Start(string publisherId, int options) { HeyzapAds.publisherId = publisherId; Started = true; }
        public static void SetNetworkCallbackListener(NetworkCallbackListener listener) => networkListener = listener;
        /// <summary>
        /// The consent is dropped in this stub; the Heyzap SDK passes it on to its mediated ad
        /// networks.
        /// </summary>
        public static void SetGdprConsent(bool gdprConsentGranted) { }
        /// <summary>The SDK's test suite screen: here one log line with the publisher id and start state.</summary>
        public static void ShowMediationTestSuite() => UnityEngine.Debug.Log($"Heyzap mediation test suite: publisher {publisherId}, started {Started}");
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        private static AdDisplayListener listener;
        private static bool fetched;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

        public static void Fetch(string tag = null)
        {
            fetched = true;
            LocalUser.Post(() => listener?.Invoke("available", tag ?? "default"));
        }

        public static bool IsAvailable(string tag = null) => fetched;

        /// <summary>Plays the ad to the end: show, audio, complete result, hide.</summary>
        public static void Show(string tag = null)
        {
            string t = tag ?? "default";
            LocalUser.Post(() =>
            {
                foreach (string state in new[] { "show", "audio_starting", "audio_finished", "incentivized_result_complete", "hide" })
                    listener?.Invoke(state, t);
            });
        }
    }
}
