/*
 * Declares the enums of the client-server game protocol in protobuf form. In the binary encoding,
 * a member travels as its number alone. The OriginalName attribute keeps the .proto spelling,
 * which the Google.Protobuf JSON formatter and parser use in place of the C# name. Each enum has a
 * zero member, which is what an unset field of that type reads as. Renaming a C# member leaves
 * both encodings unchanged, while changing a number breaks agreement with any peer built from the
 * old numbering.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace PELSALIA.AoK.Generated.Protobuf
{
    /// <summary>
    /// In JSON text these appear as UNKNOWN and FISH_CATCH rather than as the C# names.
    /// </summary>
    public enum AchievementContext
    {
        [OriginalName("UNKNOWN")] Unknown = 0,
        [OriginalName("FISH_CATCH")] FishCatch = 1,
    }

    /// <summary>
    /// Twelve contiguous values from 0 to 11; because CAFE sits at 8 and FISH at 10, Project is 9
    /// and Offer is 11 here, two or three above the balancing buffContextType.
    /// </summary>
    public enum BuffContextType
    {
        /// <summary>
        /// The JSON spelling ANY_CONTEXT differs from the C# name AnyContext, and this zero member
        /// is also what an unset context field reads as.
        /// </summary>
        [OriginalName("ANY_CONTEXT")] AnyContext = 0,
        [OriginalName("PRODUCTION")] Production = 1,
        [OriginalName("CONSTRUCTION")] Construction = 2,
        [OriginalName("EXPANSION")] Expansion = 3,
        [OriginalName("TRADE")] Trade = 4,
        [OriginalName("MISSION")] Mission = 5,
        [OriginalName("EVENT")] Event = 6,
        [OriginalName("CONTRACT")] Contract = 7,
        [OriginalName("CAFE")] Cafe = 8,
        [OriginalName("PROJECT")] Project = 9,
        [OriginalName("FISH")] Fish = 10,
        [OriginalName("OFFER")] Offer = 11,
    }

    public enum BuffHierarchyType
    {
        /// <summary>
        /// Alliance through Building are 0 to 5, the same numbers the balancing buffHierarchyType
        /// gives them.
        /// </summary>
        [OriginalName("ALLIANCE")] Alliance = 0,
        [OriginalName("PLAYER")] Player = 1,
        [OriginalName("FARM")] Farm = 2,
        [OriginalName("BUILDING_CATEGORY")] BuildingCategory = 3,
        [OriginalName("BUILDING_GROUP")] BuildingGroup = 4,
        [OriginalName("BUILDING")] Building = 5,
    }

    /// <summary>
    /// Fourteen contiguous values from 0 to 13, with ANY_TARGET as the JSON spelling of the zero
    /// member.
    /// </summary>
    public enum BuffTargetType
    {
        [OriginalName("ANY_TARGET")] AnyTarget = 0,
        [OriginalName("TIME")] Time = 1,
        [OriginalName("COST")] Cost = 2,
        [OriginalName("PRODUCT")] Product = 3,
        [OriginalName("REVENUE")] Revenue = 4,
        [OriginalName("XP")] Xp = 5,
        [OriginalName("FAME")] Fame = 6,
        [OriginalName("MARKET_XP")] MarketXp = 7,
        /// <summary>
        /// AdventurerXp, Satisfaction, FishingXp and HitArea have no counterpart in the balancing
        /// buffTargetType, and they push Happiness to 9 and Points to 11 here.
        /// </summary>
        [OriginalName("ADVENTURER_XP")] AdventurerXp = 8,
        [OriginalName("HAPPINESS")] Happiness = 9,
        [OriginalName("SATISFACTION")] Satisfaction = 10,
        [OriginalName("POINTS")] Points = 11,
        [OriginalName("FISHING_XP")] FishingXp = 12,
        [OriginalName("HIT_AREA")] HitArea = 13,
    }

    /// <summary>
    /// Idle is the zero member, so a building message with no state field set reads as idle.
    /// </summary>
    public enum BuildingStateType
    {
        [OriginalName("IDLE")] Idle = 0,
        [OriginalName("CONSTRUCTING")] Constructing = 1,
        [OriginalName("UPGRADING")] Upgrading = 2,
        [OriginalName("DEMOLISHING")] Demolishing = 3,
    }

    /// <summary>
    /// The numbers are sparse and clustered into bands whose members share a naming theme, for
    /// example 100 to 113 for construction and buildings and 500 to 527 for cheat commands. Some
    /// numbers, such as 5, 25 and 57, have no member, so a new command needs a number that is not
    /// already taken.
    /// </summary>
    public enum CommandCode
    {
        /// <summary>
        /// Undefined is 0, the value a command field reads as when it was never set.
        /// </summary>
        [OriginalName("Undefined")] Undefined = 0,
        [OriginalName("Register")] Register = 1,
        [OriginalName("Login")] Login = 2,
        [OriginalName("ChoosePlayerName")] ChoosePlayerName = 3,
        [OriginalName("DisconnectPlayer")] DisconnectPlayer = 4,
        [OriginalName("RefreshCache")] RefreshCache = 6,
        [OriginalName("Ping")] Ping = 7,
        /// <summary>
        /// The connect commands occupy 20 to 30, with 25 left undeclared.
        /// </summary>
        [OriginalName("FacebookConnectInfo")] FacebookConnectInfo = 20,
        [OriginalName("FacebookConnect")] FacebookConnect = 21,
        [OriginalName("FacebookFriendInfo")] FacebookFriendInfo = 22,
        [OriginalName("GoogleConnectInfo")] GoogleConnectInfo = 23,
        [OriginalName("GoogleConnect")] GoogleConnect = 24,
        [OriginalName("AmazonConnectInfo")] AmazonConnectInfo = 26,
        [OriginalName("AmazonConnect")] AmazonConnect = 27,
        [OriginalName("DeviceConnect")] DeviceConnect = 28,
        [OriginalName("EmailConnect")] EmailConnect = 29,
        [OriginalName("EmailConnectInfo")] EmailConnectInfo = 30,
        [OriginalName("ChoosePlayerProfilePicture")] ChoosePlayerProfilePicture = 40,
        [OriginalName("PlayerChangeSettings")] PlayerChangeSettings = 41,
        [OriginalName("PlayerPreferencesStorage")] PlayerPreferencesStorage = 42,
        /// <summary>
        /// The info queries run from 50 to 72, with 57, 63, 64 and 68 left undeclared.
        /// </summary>
        [OriginalName("PlayerInfo")] PlayerInfo = 50,
        [OriginalName("FarmInfo")] FarmInfo = 51,
        [OriginalName("InventoryInfo")] InventoryInfo = 52,
        [OriginalName("ProductionInfo")] ProductionInfo = 53,
        [OriginalName("QuestInfo")] QuestInfo = 54,
        [OriginalName("EventInfo")] EventInfo = 55,
        [OriginalName("ContractInfo")] ContractInfo = 56,
        [OriginalName("PackagePurchaseInfo")] PackagePurchaseInfo = 58,
        [OriginalName("OutskirtsInfo")] OutskirtsInfo = 59,
        [OriginalName("PendingInventoryInfo")] PendingInventoryInfo = 60,
        [OriginalName("PlayerProfileInfo")] PlayerProfileInfo = 61,
        [OriginalName("VisitOtherFarmInfo")] VisitOtherFarmInfo = 62,
        [OriginalName("LimitedActionInfo")] LimitedActionInfo = 65,
        [OriginalName("FacebookPointsInfo")] FacebookPointsInfo = 66,
        [OriginalName("ShiftLevelInfo")] ShiftLevelInfo = 67,
        [OriginalName("PaymentEntryInfo")] PaymentEntryInfo = 69,
        [OriginalName("PlayerSettingsInfo")] PlayerSettingsInfo = 70,
        [OriginalName("SubscriptionChangeInfo")] SubscriptionChangeInfo = 71,
        [OriginalName("SubscriptionInfo")] SubscriptionInfo = 72,
        /// <summary>
        /// 100 to 113 are contiguous, and the Gold and Resource variants of the same action are
        /// separate codes.
        /// </summary>
        [OriginalName("ExpandFarmGold")] ExpandFarmGold = 100,
        [OriginalName("ExpandFarmResource")] ExpandFarmResource = 101,
        [OriginalName("StartConstructGold")] StartConstructGold = 102,
        [OriginalName("StartConstructResource")] StartConstructResource = 103,
        [OriginalName("SkipConstruct")] SkipConstruct = 104,
        [OriginalName("FinishConstruct")] FinishConstruct = 105,
        [OriginalName("StartUpgradeGold")] StartUpgradeGold = 106,
        [OriginalName("StartUpgradeResource")] StartUpgradeResource = 107,
        [OriginalName("SkipUpgrade")] SkipUpgrade = 108,
        [OriginalName("FinishUpgrade")] FinishUpgrade = 109,
        [OriginalName("Demolish")] Demolish = 110,
        [OriginalName("MoveBuilding")] MoveBuilding = 111,
        [OriginalName("StoreBuilding")] StoreBuilding = 112,
        [OriginalName("UnstoreBuilding")] UnstoreBuilding = 113,
        /// <summary>
        /// The coop commands span 150 to 165, then invitations at 195 to 199 and coop info at 201
        /// to 211, where 210 has no member, and CollectOrcHunt stands alone at 215.
        /// </summary>
        [OriginalName("CreateCoop")] CreateCoop = 150,
        [OriginalName("UpdateCoop")] UpdateCoop = 151,
        [OriginalName("JoinCoop")] JoinCoop = 152,
        [OriginalName("LeaveCoop")] LeaveCoop = 153,
        [OriginalName("KickCoopMember")] KickCoopMember = 154,
        [OriginalName("AssignCoopMemberRole")] AssignCoopMemberRole = 155,
        [OriginalName("SendCoopPoints")] SendCoopPoints = 156,
        [OriginalName("CollectCoopPoints")] CollectCoopPoints = 157,
        [OriginalName("UpdateCoopProject")] UpdateCoopProject = 158,
        [OriginalName("SearchCoop")] SearchCoop = 159,
        [OriginalName("JoinableCoopList")] JoinableCoopList = 160,
        [OriginalName("StartCoopProject")] StartCoopProject = 161,
        [OriginalName("StopCoopProject")] StopCoopProject = 162,
        [OriginalName("DonateToCoop")] DonateToCoop = 163,
        [OriginalName("BuyCoopImprovement")] BuyCoopImprovement = 164,
        [OriginalName("BuyCoopBuff")] BuyCoopBuff = 165,
        [OriginalName("CoopInvitePlayer")] CoopInvitePlayer = 195,
        [OriginalName("CoopCancelInvite")] CoopCancelInvite = 196,
        [OriginalName("CoopInviteInfo")] CoopInviteInfo = 197,
        [OriginalName("PlayerInviteInfo")] PlayerInviteInfo = 198,
        [OriginalName("PlayerCancelInvite")] PlayerCancelInvite = 199,
        [OriginalName("CoopInfo")] CoopInfo = 201,
        [OriginalName("CoopPointsInfo")] CoopPointsInfo = 202,
        [OriginalName("CoopMemberInfo")] CoopMemberInfo = 203,
        [OriginalName("KickedCoopMemberInfo")] KickedCoopMemberInfo = 204,
        [OriginalName("CoopProjectTypeInfo")] CoopProjectTypeInfo = 205,
        [OriginalName("CoopProjectInfo")] CoopProjectInfo = 206,
        [OriginalName("CoopInventoryInfo")] CoopInventoryInfo = 207,
        [OriginalName("CoopImprovementInfo")] CoopImprovementInfo = 208,
        [OriginalName("CoopBuffInfo")] CoopBuffInfo = 209,
        [OriginalName("CoopMessageInfo")] CoopMessageInfo = 211,
        [OriginalName("CollectOrcHunt")] CollectOrcHunt = 215,
        /// <summary>
        /// The production and trading commands are contiguous from 250 to 257.
        /// </summary>
        [OriginalName("StartProduce")] StartProduce = 250,
        [OriginalName("BoostProduce")] BoostProduce = 251,
        [OriginalName("SkipProduce")] SkipProduce = 252,
        [OriginalName("CollectProducts")] CollectProducts = 253,
        [OriginalName("SellProducts")] SellProducts = 254,
        [OriginalName("BuyProducts")] BuyProducts = 255,
        [OriginalName("BuyProductsGold")] BuyProductsGold = 256,
        [OriginalName("DonateResource")] DonateResource = 257,
        [OriginalName("FulfillContract")] FulfillContract = 275,
        [OriginalName("DismissContract")] DismissContract = 276,
        [OriginalName("SkipContract")] SkipContract = 277,
        [OriginalName("QuestStart")] QuestStart = 285,
        [OriginalName("QuestUpdate")] QuestUpdate = 286,
        [OriginalName("QuestFinish")] QuestFinish = 287,
        [OriginalName("SkipQuestTask")] SkipQuestTask = 288,
        [OriginalName("CompleteQuestState")] CompleteQuestState = 289,
        /// <summary>
        /// Payment codes run from 300 to 307 and package codes from 310 to 314, with 308 and 309
        /// unused.
        /// </summary>
        [OriginalName("PaymentPackageList")] PaymentPackageList = 300,
        [OriginalName("VerifyPaymentReceipt")] VerifyPaymentReceipt = 301,
        [OriginalName("OpenTransactionList")] OpenTransactionList = 302,
        [OriginalName("FinishTransaction")] FinishTransaction = 303,
        [OriginalName("WebShopCatalog")] WebShopCatalog = 304,
        [OriginalName("WebShopCheckout")] WebShopCheckout = 305,
        [OriginalName("UpdatePaymentEntry")] UpdatePaymentEntry = 306,
        [OriginalName("MapPlayerSubscription")] MapPlayerSubscription = 307,
        [OriginalName("BuyPackage")] BuyPackage = 310,
        [OriginalName("ConsumePackage")] ConsumePackage = 311,
        [OriginalName("ConsumePendingInventory")] ConsumePendingInventory = 312,
        [OriginalName("BuyDogPackage")] BuyDogPackage = 313,
        [OriginalName("ConsumeDogPackageBonus")] ConsumeDogPackageBonus = 314,
        [OriginalName("OfferCharacteristicsList")] OfferCharacteristicsList = 320,
        [OriginalName("BalloonInfo")] BalloonInfo = 330,
        [OriginalName("ConsumeBalloon")] ConsumeBalloon = 331,
        [OriginalName("PopBalloon")] PopBalloon = 332,
        [OriginalName("GrantReward")] GrantReward = 340,
        [OriginalName("GrantCoopReward")] GrantCoopReward = 341,
        [OriginalName("SendAndCollectFacebookPoints")] SendAndCollectFacebookPoints = 342,
        [OriginalName("UpgradeOutskirt")] UpgradeOutskirt = 350,
        [OriginalName("BuyLibraryImprovement")] BuyLibraryImprovement = 351,
        [OriginalName("BuyMarketImprovement")] BuyMarketImprovement = 352,
        [OriginalName("CollectWater")] CollectWater = 353,
        [OriginalName("ProduceAndCollectOutskirt")] ProduceAndCollectOutskirt = 355,
        [OriginalName("StartFarmMachine")] StartFarmMachine = 358,
        [OriginalName("ExchangeFreeTreatPoints")] ExchangeFreeTreatPoints = 359,
        /// <summary>
        /// The league codes 411 to 414 and the event codes 432 to 439 are separate bands, and 434
        /// and 435 are undeclared.
        /// </summary>
        [OriginalName("PlayerLeagueInfo")] PlayerLeagueInfo = 411,
        [OriginalName("PlayerLeagueRanking")] PlayerLeagueRanking = 412,
        [OriginalName("CoopLeagueInfo")] CoopLeagueInfo = 413,
        [OriginalName("CoopLeagueRanking")] CoopLeagueRanking = 414,
        [OriginalName("UpdateLeagueEvent")] UpdateLeagueEvent = 432,
        [OriginalName("UpdateCoopLeagueEvent")] UpdateCoopLeagueEvent = 433,
        [OriginalName("UpdatePurchasePointEvent")] UpdatePurchasePointEvent = 436,
        [OriginalName("PurchasePointInfo")] PurchasePointInfo = 437,
        [OriginalName("TraderInfo")] TraderInfo = 438,
        [OriginalName("UpdateTraderEvent")] UpdateTraderEvent = 439,
        /// <summary>
        /// The chat codes are contiguous from 451 to 454.
        /// </summary>
        [OriginalName("LoginChatServer")] LoginChatServer = 451,
        [OriginalName("GetChatRoom")] GetChatRoom = 452,
        [OriginalName("PostInChatRoom")] PostInChatRoom = 453,
        [OriginalName("NewMessageInChatRoomNotice")] NewMessageInChatRoomNotice = 454,
        /// <summary>
        /// The Server-prefixed codes from 490 to 492 sit just below the cheat band.
        /// </summary>
        [OriginalName("ServerLogin")] ServerLogin = 490,
        [OriginalName("ServerExecuteCommand")] ServerExecuteCommand = 491,
        [OriginalName("ServerDispatchResponse")] ServerDispatchResponse = 492,
        /// <summary>
        /// The cheat band starts at 500 and has gaps at 505, 508, 510, 511, 517, 520 and 521.
        /// </summary>
        [OriginalName("AddResourceCheat")] AddResourceCheat = 500,
        [OriginalName("AddBuildingCheat")] AddBuildingCheat = 501,
        [OriginalName("AddXpCheat")] AddXpCheat = 502,
        [OriginalName("AddOutskirtXpCheat")] AddOutskirtXpCheat = 503,
        [OriginalName("AddCoopXpCheat")] AddCoopXpCheat = 504,
        [OriginalName("UpdateQuestTasksCheat")] UpdateQuestTasksCheat = 506,
        [OriginalName("NextOffersCheat")] NextOffersCheat = 507,
        [OriginalName("UpdateShiftLevelCheat")] UpdateShiftLevelCheat = 509,
        [OriginalName("AddCoopProjectCompletionsCheat")] AddCoopProjectCompletionsCheat = 512,
        [OriginalName("AssignCoopMemberRoleCheat")] AssignCoopMemberRoleCheat = 513,
        [OriginalName("CollectProductsCheat")] CollectProductsCheat = 514,
        [OriginalName("UpdatePlayerLeagueCheat")] UpdatePlayerLeagueCheat = 515,
        [OriginalName("UpdateCoopLeagueCheat")] UpdateCoopLeagueCheat = 516,
        [OriginalName("LastLoginCheat")] LastLoginCheat = 518,
        [OriginalName("ResetBalloonOfferCheat")] ResetBalloonOfferCheat = 519,
        [OriginalName("AddCoopResourceCheat")] AddCoopResourceCheat = 522,
        [OriginalName("AdjustCoopProjectTimeCheat")] AdjustCoopProjectTimeCheat = 523,
        [OriginalName("ResetLimitedActionsCheat")] ResetLimitedActionsCheat = 524,
        [OriginalName("UpdatePurchasePointCheat")] UpdatePurchasePointCheat = 525,
        [OriginalName("UpdateEventEasyCheat")] UpdateEventEasyCheat = 526,
        [OriginalName("UpdateCoopMemberJoinTimeCheat")] UpdateCoopMemberJoinTimeCheat = 527,
    }

    /// <summary>
    /// Joinable is the zero member, so a coop with no join-policy field set reads as joinable; in
    /// JSON, ByInvitation is written as BY_INVITATION.
    /// </summary>
    public enum CoopJoinPolicyType
    {
        [OriginalName("JOINABLE")] Joinable = 0,
        [OriginalName("BY_INVITATION")] ByInvitation = 1,
        [OriginalName("CLOSED")] Closed = 2,
    }
}
