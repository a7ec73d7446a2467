/*
 * Editor-authored asset holding server, chat, tracking, logging, highscore and asset bundle
 * settings; Configurations.Initialize loads an asset of this type named after GameName. Each value
 * is a serialized private field set in the Unity inspector and exposed through a read-only
 * property.
 */
using PELSALIA.AoK;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// CreateAssetMenu lets new instances be created from the editor's Assets menu under
    /// Configurations.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "GameRuntimeConfiguration", menuName = "Configurations/GameRuntimeConfiguration")]
    public class GameRuntimeConfiguration : ScriptableObject
    {
        [Header("Client Gateway")]
        [SerializeField]
        string clientGatewayUrl;

        [Header("Server URL")]
        [SerializeField]
        string prod;

        [Header("Chat")]
        [SerializeField]
        string chatLiveUrl;

        [SerializeField]
        string chatIntegrationUrl;

        [SerializeField]
        bool chatUnderMaintenance;

        [Header("Tracking")]
        [SerializeField]
        float precentageChanceToTrackRTT;

        [SerializeField]
        float delayBetweenRTTInSeconds;

        [SerializeField]
        float revenueSplit;

        [Header("Splunk")]
        [SerializeField]
        bool isSplunkActive;

        [SerializeField]
        int logThreshold;

        [SerializeField]
        int logTimeslotInSeconds;

        [SerializeField]
        bool doRetryLogging;

        [Header("Blog")]
        [SerializeField]
        string internationalBlogUrl;

        [Header("Facebook")]
        [SerializeField]
        int showFriendIndicatorAtLevel;

        [Header("A/B Tests")]
        [SerializeField]
        bool isShopPackageABTestActive;

        /// <summary>
        /// Defaults to true, so a newly created asset has this flag on until it is cleared in the
        /// inspector.
        /// </summary>
        [SerializeField]
        bool appsFlyerTrackingActive = true;

        /// <summary>
        /// New assets start at 1; the tooltip asks editors to raise it by one for a forced asset
        /// bundle update.
        /// </summary>
        [Header("Asset bundle version")]
        [SerializeField]
        [Tooltip("Increase this number by one if it's an asset bundle update (and it needs to be forced)")]
        int assetBundleForcedVersion = 1;

        public int LogThreshold => logThreshold;
        public int LogTimeslotInSeconds => logTimeslotInSeconds;
        public int ShowFriendIndicatorAtLevel => showFriendIndicatorAtLevel;
        public bool IsSplunkActive => isSplunkActive;
        public float ChanceToTrackRTT => precentageChanceToTrackRTT;
        public float DelayBetweenRTTInSeconds => delayBetweenRTTInSeconds;
        public float RevenueSplit => revenueSplit;
        public string ChatLiveUrl => chatLiveUrl;
        public string ChatIntegrationUrl => chatIntegrationUrl;
        public bool DoRetryLogging => doRetryLogging;
        public bool ChatUnderMaintenance => chatUnderMaintenance;
        public int AssetBundleForcedVersion => assetBundleForcedVersion;
        
        public string ClientGatewayUrl => clientGatewayUrl;
        /// <summary>
        /// ProductionUrl reads the field serialized as prod, so renaming that field would drop the
        /// stored value from existing assets.
        /// </summary>
        public string ProductionUrl => prod;
        
        public string InternationalBlogUrl => internationalBlogUrl;

        public bool AppsFlyerTrackingActive => appsFlyerTrackingActive;

        #region Highscore

        /// <summary>
        /// The highscore settings consist of a base address, rank type paths, and the names of
        /// query parameters and of a count header. The initializers apply only to newly created
        /// assets.
        /// </summary>
        [Header("Highscore")]
        [SerializeField]
        private string _HighscoreUrl = "https://highscore-integration.example/highscore/";
        [SerializeField]
        private string _HighscoreUrlLive = "https://highscore-production.example/highscore/";
        
        [SerializeField]
        private string _RankTypePlayerExperienceUrl = "player/experience";

        [SerializeField]
        private string _RankTypeCoopExperienceUrl = "coop/experience";

        [SerializeField]
        private string _RankListCountHeaderName = "highscoreSize";

        [SerializeField]
        private string _RankByNameUrl = "positionByName";

        [SerializeField]
        private string _RankPositionParameterName = "position";

        [SerializeField]
        private string _RankPageSizeParameterName = "pageSize";

        [SerializeField]
        private string _RankLanguageParameterName = "language";
        
        /// <summary>
        /// Returns the live address field; the other highscore address field has no property.
        /// </summary>
        public string HighscoreUrl => _HighscoreUrlLive;
        public string RankListCountHeaderName => _RankListCountHeaderName;
        public string RankByNameUrl => _RankByNameUrl;
        public string RankPositionParameterName => _RankPositionParameterName;
        public string RankPageSizeParameterName => _RankPageSizeParameterName;
        public string RankLanguageParameterName => _RankLanguageParameterName;
        public string RankTypePlayerExperienceUrl => _RankTypePlayerExperienceUrl;
        public string RankTypeCoopExperienceUrl => _RankTypeCoopExperienceUrl;
        #endregion
    }
}
