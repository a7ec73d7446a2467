/*
 * Declares the shared enumerations and constant holders used across the game: particle,
 * pedestrian, quest-indicator and progress-bar kinds, scene and server states, feature locks, shop
 * tracking steps, and the string keys for stored preferences. Every enum member has an explicit
 * value, so reordering members leaves their numbers unchanged, while editing a value changes what
 * a cast from an integer maps to. The constant classes hold only const fields, which are inlined
 * into calling code when it is compiled.
 */
namespace PELSALIA.AoK
{
    /// <summary>
    /// None is 0, so it is also the value of default(ParticleType) and of any unassigned field of
    /// this type.
    /// </summary>
    public enum ParticleType
    {
        None = 0,
        ChimneySmoke = 1,
        BuildingCelebration = 2,
        BoostAcre = 3,
        ProductionStart = 4,
    }

    public enum PedestrianAnimationType
    {
        None = 0,
        Idle = 1,
        Movement = 2,
    }

    /// <summary>
    /// No member is 0, so default(PedestrianDirectionType) or an unassigned field matches none of
    /// the four named directions.
    /// </summary>
    public enum PedestrianDirectionType
    {
        FrontLeft = 1,
        FrontRight = 2,
        BackLeft = 3,
        BackRight = 4,
    }

    /// <summary>
    /// Citizen is 0, so an unassigned group field reads as Citizen, not as Worker.
    /// </summary>
    public enum PedestrianGroupType
    {
        Citizen = 0,
        Worker = 1,
    }

    public enum PedestrianType
    {
        None = 0,
        ManCane = 1,
        FatMan = 2,
        WomanPink = 3,
        WomanRed = 4,
        ManThin = 5,
        WorkerManFat = 6,
        WorkerManThin = 7,
        WorkerWomanFat = 8,
        WorkerWomanThin = 9,
    }

    public enum PedestrianWrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 2,
        Loop = 3,
        PingPong = 4,
    }

    /// <summary>
    /// Numbered 0 to 13 without gaps; the MAINFARM and OFFER members each cover the same four time
    /// points, 10 seconds, 1, 5 and 10 minutes.
    /// </summary>
    public enum PerformanceMeasureTriggers
    {
        GAME_JOINED = 0,
        TUTORIAL_STARTED = 1,
        FIRST_TUTORIAL_BUTTON_CLICKED = 2,
        PLAY_TIME_1_MINUTE = 3,
        PLAY_TIME_5_MINUTES = 4,
        PLAY_TIME_10_MINUTES = 5,
        MAINFARM_10_SEC = 6,
        MAINFARM_1_MINUTE = 7,
        MAINFARM_5_MINUTES = 8,
        MAINFARM_10_MINUTES = 9,
        OFFER_10_SEC = 10,
        OFFER_1_MINUTE = 11,
        OFFER_5_MINUTES = 12,
        OFFER_10_MINUTES = 13,
    }

    public enum PersonalisedAdStatus
    {
        Active = 0,
        Inactive = 1,
        Unsupported = 2,
    }

    /// <summary>
    /// Values 1 to 9 run row by row from top to bottom and left to right, so (value - 1) / 3 gives
    /// the row and (value - 1) % 3 the column; for MiddleRight = 6 that is row 1, column 2. None =
    /// 0 lies outside this grid.
    /// </summary>
    public enum PivotPresets
    {
        None = 0,
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9,
    }

    /// <summary>
    /// The string values are the stored key names, and several differ from their member names, such
    /// as ChosenOutskirtRecipes holding "ChosenFuels" and GooglePlayGames holding "GPGActive";
    /// changing a string makes it a different key.
    /// </summary>
    public static class PlayerPrefsConstant
    {
        public const string RateMeKey = "RateMe";
        public const string ChosenRecipes = "ChosenRecipes";
        public const string ChosenOutskirtRecipes = "ChosenFuels";
        public const string Tutorial = "Tutorial";
        public const string TutorialFinished = "TutorialFinished";
        public const string BattleIntroFinished = "BattleIntroFinished";
        public const string Locale = "Locale";
        public const string Teaching = "Teaching";
        public const string TrackingSession = "TrackingSession";
        public const string BlogVersion = "BlogVersion";
        public const string GooglePlayGames = "GPGActive";
        public const string FriendDialogChecked = "FriendDialogChecked";
        public const string AlreadyJoinedCoop = "AlreadyJoinedCoop";
        public const string SaveAccountReminder = "SaveAccountReminder";
        public const string LastPlayerLeagueLevel = "LastPlayerLeagueLevel";
        public const string LastCoopLeagueLevel = "LastCoopLeagueLevel";
        public const string kLastCollectLeagueLevel = "LastCollectLeagueLevel";
        public const string BalloonAd = "LastBalloonAdToCollect";
        public const string PresentationMode = "PresentationMode";
        public const string AppsFlyerOverride = "AppsFlyerOverride";
        public const string AccountSavedOnGoogle = "AccountSaveOnGoogle";
        public const string LastWipedAssetBundleProcessId = "LastWipedAssetBundleProcessId";
        public const string LastSeenExpansionSaleEventId = "LastSeenExpansionSaleEventId";
        public const string EmailAuthToken = "EmailAuthToken";
        public const string LastSeenPremiumBarnDiscountEventId = "LastSeenPremiumBarnDiscountEventId";
        public const string AlreadyVisitedExplorationMap = "AlreadyVisitedExplorationMap";
        public const string LastInGameTime = "LastInGameTime";
        public const string LastInGameSessionOrcHuntCount = "LastInGameSessionOrcHuntCount";
    }

    /// <summary>
    /// Each value spells its member name exactly, with the same capitalisation.
    /// </summary>
    public static class PremiumTypeTypes
    {
        public const string Blue = "Blue";
        public const string Golden = "Golden";
        public const string Purple = "Purple";
    }

    /// <summary>
    /// The bounds 0 and 3 equal the numeric values of ProductionState.None and
    /// ProductionState.Done.
    /// </summary>
    public static class ProductionConstants
    {
        public const int MaxProductionSteps = 3;
        public const int MinProductionSteps = 0;
    }

    public enum ProductionState
    {
        None = 0,
        Started = 1,
        Half = 2,
        Done = 3,
    }

    public enum ProgressbarFillType
    {
        Empty = 0,
        Grow = 1,
        Shrink = 2,
    }

    public enum QuestIndicatorAnimationType
    {
        ShakePosition = 0,
        ShakeRotation = 1,
        ShakeScale = 2,
        PunchPosition = 3,
        PunchRotation = 4,
        PunchScale = 5,
    }

    public enum QuestIntroPointerDirectionType
    {
        None = 0,
        Left = 1,
        Right = 2,
    }

    public enum QuestUpdateIndicatorState
    {
        None = 0,
        Active = 1,
        Inactive = 2,
    }

    public enum RankType
    {
        PlayerExperience = 0,
        CoopExperience = 1,
    }

    /// <summary>
    /// With the Flags attribute the nonzero values are separate bits, so ShowConfirmGoldDialog |
    /// ShowMissingResourcesDialog is 3 and means both dialogs; DoNotShowDialog is 0, and
    /// HasFlag(DoNotShowDialog) returns true for every value, so test for it with equality instead.
    /// </summary>
    [System.Flags]
    public enum ResourceCheckDialogDisplay
    {
        DoNotShowDialog = 0,
        ShowConfirmGoldDialog = 1,
        ShowMissingResourcesDialog = 2,
    }

    /// <summary>
    /// The numbers have gaps (7, 9, 10, 12, 22, 24 and 30 are unused), so stepping an integer from
    /// 0 to 38 produces unnamed values; Enum.GetValues yields only the named members.
    /// </summary>
    public enum RestrictedFeature
    {
        None = 0,
        Ranking = 1,
        FarmManagement = 2,
        Quests = 3,
        Missions = 4,
        Cooperative = 5,
        BuildMenu = 6,
        Library = 8,
        Settings = 11,
        Contracts = 13,
        ContractImprovements = 14,
        WaterTower = 15,
        Nursery = 16,
        Doghouse = 17,
        RateMe = 18,
        PlayerLeague = 19,
        CoopLeague = 20,
        SaveAccountReminder = 21,
        FarmMachines = 23,
        Balloon = 25,
        ExternalBarn = 26,
        Blog = 27,
        DonateCoopGoldFunds = 28,
        CoopVillage = 29,
        PurchasePointEvent = 31,
        TraderEvent = 32,
        CollectingLeague = 33,
        OutskirtDiscount = 34,
        Watchtower = 35,
        BuildingIndicatorWiggleDisable = 36,
        OrcHunt = 37,
        OrcHuntNotificationDisable = 38,
    }

    public enum RewardProgressType
    {
        Completed = 0,
        Locked = 1,
        Active = 2,
    }

    public enum SceneModeType
    {
        None = 0,
        OwnFarm = 1,
        OtherFarm = 2,
    }

    public enum SceneType
    {
        None = 0,
        Startup = 1,
        Init = 2,
        Loading = 3,
        MainFarm = 4,
        BattleIntro = 5,
        ExplorationMap = 6
    }

    /// <summary>
    /// Members 4 and 5 repeat the targets of 1 and 2 with maintenance added; Unknown = 0 is the
    /// default value.
    /// </summary>
    public enum ServerStatusEnum
    {
        Unknown = 0,
        ShouldGoToProduction = 1,
        ShouldGoToApproval = 2,
        ClientIsOutdated = 3,
        ShouldGoToProductionButIsUnderMaintenance = 4,
        ShouldGoToApprovalButIsUnderMaintenance = 5,
    }
    
    /// <summary>
    /// Pending is 0, so a newly created or unassigned status reads as Pending.
    /// </summary>
    public enum Statuses
    {
        Pending = 0,
        Resolved = 1,
        Rejected = 2,
    }

    public enum UpdateIntervall
    {
        EveryUpdate = 0,
        EverySecond = 1,
        EveryMinute = 2,
    }

    public enum WatchtowerDialogTabType
    {
        Teaser = 0,
        Watchtower = 1,
        Upgrade = 2,
    }

    /// <summary>
    /// Unknown is 0, so an unassigned offer type reads as Unknown.
    /// </summary>
    public enum PaymentOfferType
    {
        Unknown = 0,
        SingleOffer = 1,
        BundledOffer = 2,
        GrowthBasedOffer = 3,
        Subscription = 4,
    }

    public enum ProgressDirection
    {
        LeftToRight = 0,
        RightToLeft = 1,
        BottomToTop = 2,
        TopToBottom = 3,
    }

    public enum ProgressType
    {
        None = 0,
        Number = 1,
        Duration = 2,
        Percentage = 3,
        Task = 4,
    }

    public enum ShopClickSource
    {
        HudOffer = 0,
        AddGoldButton = 1,
        ForcedOffer = 2,
        MissingGold = 3,
        MissingOfferOnlyItem = 4,
        QuestShowMe = 5,
        Store = 6,
        ActionButton = 7,
        LeagueOverview = 8,
        SubscriptionSettings = 9,
    }

    /// <summary>
    /// Member names are lowercase with underscores, so ToString() returns these exact texts, such
    /// as "shop_click" for 0; renaming a member changes that text.
    /// </summary>
    public enum ShopStep
    {
        shop_click = 0,
        view_loaded = 1,
        checkout = 2,
        payment_succesful = 3,
        payment_failure = 4,
        loaded_game_package = 5,
        inspected_game_package = 6,
        selected_game_package = 7,
        shop_quit = 8,
        store_payment_successful = 9,
        store_payment_failure = 10,
        offer_refreshed = 11,
        offer_details = 12,
    }

    /// <summary>
    /// Ascending is 0 and is therefore the default order.
    /// </summary>
    public enum SortOrderType
    {
        Ascending = 0,
        Descending = 1,
    }

    public enum TutorialType
    {
        None = 0,
        Tutorial = 1,
        Teaching = 2,
    }
}
