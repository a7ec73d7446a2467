/*
 * Sends game milestones to AppsFlyer as rich events. LoginSuccess builds the customer user id, and
 * on its first call only it starts the SDK, subscribes to level, purchase and coop events, and
 * reads the tracking switch from the runtime configuration. Every event goes through Track, which
 * drops it while ShouldTrack is false, so nothing is sent before the first login or while the
 * configuration turns tracking off. Debug builds can change ShouldTrack through the conditional
 * override methods.
 */
using Core.Payment;
using System.Collections.Generic;
using System.Diagnostics;
using Firebase.Messaging;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class AppsFlyerService
    {
        static string userId;
        static bool sdkInitialized;
        static DefaultTimer notificationTimer;

        /// <summary>
        /// Used to determine tracking activation.<br />
        /// Is overridable by defining TOUCH_CONSOLE_PRO or DEBUG symbol.
        /// </summary>
        static bool ShouldTrack;

        /// <summary>
        /// Shared empty payload for events without values; nothing in this class adds entries to
        /// it.
        /// </summary>
        static readonly Dictionary<string, string> kEmptyEventValues = new Dictionary<string, string>();

        public static void LoginSuccess()
        {
            // The id is rebuilt on every login, but only the first login passes it to the SDK
            // through InitializeSDK.
            SetUserId();

            // The same flag guards the subscriptions, so repeated logins never attach the handlers
            // twice.
            if (!sdkInitialized)
            {
                InitializeSDK();
                sdkInitialized = true;

                PlayerService.MyPlayerLevelChanged += PlayerLevelChanged;
                Tracking.OnPurchaseSucceded += OnPurchaseCompleteEvent;
                CoopService.CoopJoined += OnCoopJoined;

                // Read once; after that ShouldTrack changes only through the override methods.
                ShouldTrack = Configurations.GameRuntimeConfiguration.AppsFlyerTrackingActive;
            }
        }

        #region Overriding Methods

        [Conditional("DEBUG")]
        [Conditional("TEST_TRACKING")]
        static void CheckActivationOverride()
        {
            ShouldTrack = false;
            
            if(PlayerPrefs.HasKey("AppsFlyerOverride"))
                ShouldTrack = PlayerPrefs.GetInt("AppsFlyerOverride") == 1;
        }

        #endregion

        public static void TutorialFinished()
        {
            Track("af_tutorial_completion", kEmptyEventValues);
        }

        public static void FirstPurchase()
        {
            Track("af_first_ingame_purchase", kEmptyEventValues);
        }

        private static void PlayerLevelAchieved(int playerLevel)
        {
            var eventValue = new Dictionary<string, string>
            {
                {"af_level", playerLevel.ToString()}
            };

            Track("af_level_achieved", eventValue);
        }

        private static void SpecificPlayerLevelAchieved(int playerLevel)
        {
            // For example, level 5 gives "af_level5_achieved".
            var eventName = $"af_level{playerLevel}_achieved";
            var eventValue = new Dictionary<string, string>
            {
                {"af_level", playerLevel.ToString()}
            };

            Track(eventName, eventValue);
        }

        private static void CurrentPlayerLevel(int playerLevel)
        {
            var eventValue = new Dictionary<string, string>
            {
                {"af_level", playerLevel.ToString()}
            };

            Track("af_current_level", eventValue);
        }

        private static void JoinedFirstCoop()
        {
            Track("af_joined_alliance", kEmptyEventValues);
        }

        private static void OnPurchaseCompleteEvent(float price, IGamePaymentPackage gamePaymentPackage)
        {
            // Revenue is the price scaled by the configured split and formatted with the invariant
            // culture, so the decimal separator is always a dot; for example, price 10 and split
            // 0.5 give "5".
            string revenue = (price * Configurations.GameRuntimeConfiguration.RevenueSplit).ToString(System.Globalization.CultureInfo.InvariantCulture);

            var eventValue = new Dictionary<string, string>
            {
                {"af_revenue", revenue},
                {"af_currency", gamePaymentPackage.ShopData.Currency}
            };

            Track("af_purchase", eventValue);

            // Takes the last two characters of the product identifier, so "gems_07" sends
            // "PU_Cluster_07" with the same revenue and currency values as af_purchase.
            var targetDueDayShortcode = gamePaymentPackage.ProductIdentifier.Substring(gamePaymentPackage.ProductIdentifier.Length - 2);
            var eventName = $"PU_Cluster_{targetDueDayShortcode}";
            
            Track(eventName, eventValue);
        }

        public static void OnAdWatched()
        {
            Track("ad_watched_unity", kEmptyEventValues);
        }

        public static void TrackPostTutorialTime(string trackEventName)
        {
            Track(trackEventName, kEmptyEventValues);
        }
        
        static void InitializeSDK()
        {
            global::AppsFlyer.setCustomerUserID(userId);
            global::AppsFlyer.setAppsFlyerKey(Configurations.AppsFlyerConfiguration.DevKey);
            global::AppsFlyer.setIsDebug(false);
            global::AppsFlyer.setAppID(Configurations.AppsFlyerConfiguration.AppsFlyerAndroidAppId);
            global::AppsFlyer.init(Configurations.AppsFlyerConfiguration.DevKey, "AppsFlyerTrackerCallbacks");

            // Uninstall tokens are forwarded only when Google Play services report that they are
            // available.
            if (IsPlayServicesAvailable())
            {
                FirebaseMessaging.TokenReceived += OnTokenReceived;
            }

            // The AppsFlyer id is sent to the server, with null replaced by an empty string.
            string firebaseToken = global::AppsFlyer.getAppsFlyerId();
            firebaseToken = firebaseToken ?? string.Empty;

            bool coopInvitesSetting = SettingsService.GetSetting(GameSettings.SettingsCoopInvites);
            
            // The server action gets the inverse of the coop invites setting together with that
            // id.
            PlayerChangeSettingsServerAction.Send(!coopInvitesSetting, firebaseToken);
        }

        static void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            global::AppsFlyer.updateServerUninstallToken(token.Token);
        }

        static void SetUserId()
        {
            // Example: game 3, network 1, instance 2 and player 42 give "3-1-2-42".
            userId = $"{EnvironmentModel.GameId}-{EnvironmentModel.NetworkId}-{EnvironmentModel.InstanceId}-{PlayerModel.MyPlayerId}";
        }

        static void PlayerLevelChanged(int newLevel)
        {
            // Example with LevelForTracking 5 and LevelsForTracking [3, 5, 10]: reaching level 5
            // sends af_level_achieved, af_level5_achieved and af_current_level, while level 4
            // sends only af_current_level.
            if (newLevel == Configurations.AppsFlyerConfiguration.LevelForTracking)
            {
                PlayerLevelAchieved(newLevel);
            }
            
            for (int i = 0; i < Configurations.AppsFlyerConfiguration.LevelsForTracking.Count; i++)
            {
                if (Configurations.AppsFlyerConfiguration.LevelsForTracking[i] == newLevel)
                {
                    SpecificPlayerLevelAchieved(newLevel);
                    // Stops at the first match, so duplicate list entries send the event once.
                    break;
                }
            }
            
            CurrentPlayerLevel(newLevel);
        }

        private static void OnCoopJoined(CoopData obj)
        {
            // The PlayerPrefs flag lasts across sessions, so af_joined_alliance is sent on the
            // first coop join only, for as long as the stored key remains.
            if (!PlayerPrefs.HasKey("AlreadyJoinedCoop"))
            {
                JoinedFirstCoop();
                PlayerPrefs.SetInt("AlreadyJoinedCoop", 1);
                PlayerPrefs.Save();
            }
        }

        static bool IsPlayServicesAvailable()
        {
            AndroidJavaClass googleApiClass = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
            AndroidJavaObject googleApiInstance = googleApiClass.CallStatic<AndroidJavaObject>("getInstance");

            AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject unityActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

            int result = googleApiInstance.Call<int>("isGooglePlayServicesAvailable", unityActivity);
            // Zero is the success code returned by isGooglePlayServicesAvailable; any other value
            // counts as unavailable.
            return result == 0;
        }

        #region Overriding Methods

        [Conditional("DEBUG")]
        [Conditional("TOUCH_CONSOLE_PRO")]
        public static void OverwriteTackingSetting(bool shouldTrack)
        {
            // This method is called by Touch Console to enable/disable tracking
            ShouldTrack = shouldTrack;
        }

        #endregion

        static void Track(string eventName, Dictionary<string, string> eventValues)
        {
            // While ShouldTrack is false the event is dropped, not queued.
            if (ShouldTrack)
                global::AppsFlyer.trackRichEvent(eventName, eventValues);
        }
    }
}
