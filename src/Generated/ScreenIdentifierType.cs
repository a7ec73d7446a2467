/*
 * A static table of 80 ScreenIdentifier values, one per screen. Each is built from a name string
 * and the same second argument, "Default". Every name string is its field name with the trailing
 * "Identifier" removed, and no two entries share a name string, so the first argument alone tells
 * entries apart. The fields are static readonly, so all 80 are constructed together when the class
 * is first used, and the references can't be reassigned afterwards. Unlike PanelType and
 * SmallCharacterType, this class has no AllTypes array, so code that needs every screen must list
 * them itself.
 */
using UnityEngine;
namespace PELSALIA.AoK.Generated
{
    /// <summary>
    /// To add a screen, add one field in the same pattern. No array or list in this class
    /// enumerates the fields, so nothing else here needs updating.
    /// </summary>
    public class ScreenIdentifierType
    {
        public static readonly ScreenIdentifier WorkersDialogIdentifier = new ScreenIdentifier(@"WorkersDialog", @"Default");
        public static readonly ScreenIdentifier QuickSellDialogIdentifier = new ScreenIdentifier(@"QuickSellDialog", @"Default");
        public static readonly ScreenIdentifier FeedbackDialogIdentifier = new ScreenIdentifier(@"FeedbackDialog", @"Default");
        /// <summary>
        /// PaymentDialog and PaymentMoreDialog (further down) are separate entries with separate
        /// name strings, so choosing one never brings up the other.
        /// </summary>
        public static readonly ScreenIdentifier PaymentDialogIdentifier = new ScreenIdentifier(@"PaymentDialog", @"Default");
        /// <summary>
        /// CafeDialog and CafeInfoDialog are two distinct identifiers. Code that compares against
        /// one will not match the other.
        /// </summary>
        public static readonly ScreenIdentifier CafeDialogIdentifier = new ScreenIdentifier(@"CafeDialog", @"Default");
        /// <summary>
        /// DonateDialog is separate from DonateCoopFundsDialog, even though both names start with
        /// "Donate".
        /// </summary>
        public static readonly ScreenIdentifier DonateDialogIdentifier = new ScreenIdentifier(@"DonateDialog", @"Default");
        public static readonly ScreenIdentifier ChooseProfilePictureDialogIdentifier = new ScreenIdentifier(@"ChooseProfilePictureDialog", @"Default");
        /// <summary>
        /// FishRewardDialog, DogRewardDialog, FriendRewardDialog and ClaimRewardDialog are four
        /// independent entries. None of them is a shared reward identifier.
        /// </summary>
        public static readonly ScreenIdentifier FishRewardDialogIdentifier = new ScreenIdentifier(@"FishRewardDialog", @"Default");
        public static readonly ScreenIdentifier SelectionDialogIdentifier = new ScreenIdentifier(@"SelectionDialog", @"Default");
        public static readonly ScreenIdentifier UpgradeDialogIdentifier = new ScreenIdentifier(@"UpgradeDialog", @"Default");
        public static readonly ScreenIdentifier FishingGameDialogIdentifier = new ScreenIdentifier(@"FishingGameDialog", @"Default");
        public static readonly ScreenIdentifier PlayerProfileDialogIdentifier = new ScreenIdentifier(@"PlayerProfileDialog", @"Default");
        public static readonly ScreenIdentifier FishingRegisterDialogIdentifier = new ScreenIdentifier(@"FishingRegisterDialog", @"Default");
        /// <summary>
        /// UpdateDialog, UpgradeDialog and UpdatedTermsDialog are three separate entries with
        /// similar spellings. Check which one a caller needs before reusing it.
        /// </summary>
        public static readonly ScreenIdentifier UpdateDialogIdentifier = new ScreenIdentifier(@"UpdateDialog", @"Default");
        public static readonly ScreenIdentifier BalloonOfferDialogIdentifier = new ScreenIdentifier(@"BalloonOfferDialog", @"Default");
        public static readonly ScreenIdentifier BuildMenuDialogIdentifier = new ScreenIdentifier(@"BuildMenuDialog", @"Default");
        /// <summary>
        /// BuyCoopImprovementDialog and ActivateCoopImprovementDialog differ only in their first
        /// word, but they are distinct identifiers.
        /// </summary>
        public static readonly ScreenIdentifier BuyCoopImprovementDialogIdentifier = new ScreenIdentifier(@"BuyCoopImprovementDialog", @"Default");
        public static readonly ScreenIdentifier MaintenanceDialogIdentifier = new ScreenIdentifier(@"MaintenanceDialog", @"Default");
        public static readonly ScreenIdentifier PlayerNameDialogIdentifier = new ScreenIdentifier(@"PlayerNameDialog", @"Default");
        public static readonly ScreenIdentifier DoghouseMenuDialogIdentifier = new ScreenIdentifier(@"DoghouseMenuDialog", @"Default");
        /// <summary>
        /// AdventureDialog, AdventureLevelUpDialog and LevelUpDialog are three separate entries.
        /// LevelUpDialog has no "Adventure" prefix, so it will not match the adventure one.
        /// </summary>
        public static readonly ScreenIdentifier AdventureDialogIdentifier = new ScreenIdentifier(@"AdventureDialog", @"Default");
        public static readonly ScreenIdentifier FishRestaurantDialogIdentifier = new ScreenIdentifier(@"FishRestaurantDialog", @"Default");
        public static readonly ScreenIdentifier LeaguePromotionDialogIdentifier = new ScreenIdentifier(@"LeaguePromotionDialog", @"Default");
        public static readonly ScreenIdentifier DogRewardDialogIdentifier = new ScreenIdentifier(@"DogRewardDialog", @"Default");
        public static readonly ScreenIdentifier ExpansionDiscountInfoDialogIdentifier = new ScreenIdentifier(@"ExpansionDiscountInfoDialog", @"Default");
        public static readonly ScreenIdentifier ScrollListDialogIdentifier = new ScreenIdentifier(@"ScrollListDialog", @"Default");
        /// <summary>
        /// Five entries contain "League": LeagueDialog, LeaguePromotionDialog, LeagueRewardDialog,
        /// LeagueOverviewRewardDialog and CollectionLeagueDialog. Each is its own identifier.
        /// </summary>
        public static readonly ScreenIdentifier LeagueDialogIdentifier = new ScreenIdentifier(@"LeagueDialog", @"Default");
        public static readonly ScreenIdentifier LibraryDialogIdentifier = new ScreenIdentifier(@"LibraryDialog", @"Default");
        public static readonly ScreenIdentifier ContractsDialogIdentifier = new ScreenIdentifier(@"ContractsDialog", @"Default");
        /// <summary>
        /// MysteryChestRewardDialog and MysteryChestOverviewDialog share a prefix but are separate
        /// identifiers.
        /// </summary>
        public static readonly ScreenIdentifier MysteryChestRewardDialogIdentifier = new ScreenIdentifier(@"MysteryChestRewardDialog", @"Default");
        public static readonly ScreenIdentifier RateMeDialogIdentifier = new ScreenIdentifier(@"RateMeDialog", @"Default");
        public static readonly ScreenIdentifier InsufficientFundsDialogIdentifier = new ScreenIdentifier(@"InsufficientFundsDialog", @"Default");
        public static readonly ScreenIdentifier PurchasePointEventDialogIdentifier = new ScreenIdentifier(@"PurchasePointEventDialog", @"Default");
        /// <summary>
        /// ConfirmationDialog is separate from GoldConfirmationSettingDialog. The second name
        /// contains "Confirmation" but is a different string.
        /// </summary>
        public static readonly ScreenIdentifier ConfirmationDialogIdentifier = new ScreenIdentifier(@"ConfirmationDialog", @"Default");
        public static readonly ScreenIdentifier PaymentMoreDialogIdentifier = new ScreenIdentifier(@"PaymentMoreDialog", @"Default");
        public static readonly ScreenIdentifier RankingListDialogIdentifier = new ScreenIdentifier(@"RankingListDialog", @"Default");
        public static readonly ScreenIdentifier ActivateCoopImprovementDialogIdentifier = new ScreenIdentifier(@"ActivateCoopImprovementDialog", @"Default");
        public static readonly ScreenIdentifier TutorialFinishDialogIdentifier = new ScreenIdentifier(@"TutorialFinishDialog", @"Default");
        public static readonly ScreenIdentifier QuestDialogIdentifier = new ScreenIdentifier(@"QuestDialog", @"Default");
        /// <summary>
        /// WatchtowerDialog and WaterTowerDialog (a few lines below) are two different name
        /// strings. They differ in letters, not just in case.
        /// </summary>
        public static readonly ScreenIdentifier WatchtowerDialogIdentifier = new ScreenIdentifier(@"WatchtowerDialog", @"Default");
        public static readonly ScreenIdentifier SaveEmailDialogIdentifier = new ScreenIdentifier(@"SaveEmailDialog", @"Default");
        public static readonly ScreenIdentifier DifficultSelectionDialogIdentifier = new ScreenIdentifier(@"DifficultSelectionDialog", @"Default");
        public static readonly ScreenIdentifier WaterTowerDialogIdentifier = new ScreenIdentifier(@"WaterTowerDialog", @"Default");
        public static readonly ScreenIdentifier ClaimRewardDialogIdentifier = new ScreenIdentifier(@"ClaimRewardDialog", @"Default");
        public static readonly ScreenIdentifier DonateCoopFundsDialogIdentifier = new ScreenIdentifier(@"DonateCoopFundsDialog", @"Default");
        public static readonly ScreenIdentifier FriendMenuDialogIdentifier = new ScreenIdentifier(@"FriendMenuDialog", @"Default");
        public static readonly ScreenIdentifier SettingsDialogIdentifier = new ScreenIdentifier(@"SettingsDialog", @"Default");
        /// <summary>
        /// ExpansionDialog and ExpansionDiscountInfoDialog are separate entries.
        /// </summary>
        public static readonly ScreenIdentifier ExpansionDialogIdentifier = new ScreenIdentifier(@"ExpansionDialog", @"Default");
        /// <summary>
        /// ThemedEventRewardDialog is distinct from ThemedEventDialog, which comes later in the
        /// list.
        /// </summary>
        public static readonly ScreenIdentifier ThemedEventRewardDialogIdentifier = new ScreenIdentifier(@"ThemedEventRewardDialog", @"Default");
        /// <summary>
        /// This is the only entry whose field and name string lack "Dialog": the string is
        /// "AccountNotFound". Code that builds names by appending "Dialog" will not produce it.
        /// </summary>
        public static readonly ScreenIdentifier AccountNotFoundIdentifier = new ScreenIdentifier(@"AccountNotFound", @"Default");
        public static readonly ScreenIdentifier LevelUpDialogIdentifier = new ScreenIdentifier(@"LevelUpDialog", @"Default");
        public static readonly ScreenIdentifier GeneralMainDialogIdentifier = new ScreenIdentifier(@"GeneralMainDialog", @"Default");
        public static readonly ScreenIdentifier FarmManagementDialogIdentifier = new ScreenIdentifier(@"FarmManagementDialog", @"Default");
        /// <summary>
        /// AdvisorDialog here is a ScreenIdentifier. The AdvisorPanel string in PanelType is a
        /// separate value of another type.
        /// </summary>
        public static readonly ScreenIdentifier AdvisorDialogIdentifier = new ScreenIdentifier(@"AdvisorDialog", @"Default");
        public static readonly ScreenIdentifier DemolishDialogIdentifier = new ScreenIdentifier(@"DemolishDialog", @"Default");
        public static readonly ScreenIdentifier SaveAccountDialogIdentifier = new ScreenIdentifier(@"SaveAccountDialog", @"Default");
        public static readonly ScreenIdentifier FishingImprovementsDialogIdentifier = new ScreenIdentifier(@"FishingImprovementsDialog", @"Default");
        public static readonly ScreenIdentifier AdventureLevelUpDialogIdentifier = new ScreenIdentifier(@"AdventureLevelUpDialog", @"Default");
        public static readonly ScreenIdentifier GoldConfirmationSettingDialogIdentifier = new ScreenIdentifier(@"GoldConfirmationSettingDialog", @"Default");
        public static readonly ScreenIdentifier UpdatedTermsDialogIdentifier = new ScreenIdentifier(@"UpdatedTermsDialog", @"Default");
        public static readonly ScreenIdentifier QuickSkipDialogIdentifier = new ScreenIdentifier(@"QuickSkipDialog", @"Default");
        public static readonly ScreenIdentifier MysteryChestOverviewDialogIdentifier = new ScreenIdentifier(@"MysteryChestOverviewDialog", @"Default");
        public static readonly ScreenIdentifier LeagueRewardDialogIdentifier = new ScreenIdentifier(@"LeagueRewardDialog", @"Default");
        public static readonly ScreenIdentifier BuildingInfoDialogIdentifier = new ScreenIdentifier(@"BuildingInfoDialog", @"Default");
        public static readonly ScreenIdentifier ServerSelectionDialogIdentifier = new ScreenIdentifier(@"ServerSelectionDialog", @"Default");
        public static readonly ScreenIdentifier NurseryDialogIdentifier = new ScreenIdentifier(@"NurseryDialog", @"Default");
        public static readonly ScreenIdentifier FarmMachineInfoDialogIdentifier = new ScreenIdentifier(@"FarmMachineInfoDialog", @"Default");
        public static readonly ScreenIdentifier ChangeRankDialogIdentifier = new ScreenIdentifier(@"ChangeRankDialog", @"Default");
        public static readonly ScreenIdentifier FriendRewardDialogIdentifier = new ScreenIdentifier(@"FriendRewardDialog", @"Default");
        public static readonly ScreenIdentifier ConnectionLostDialogIdentifier = new ScreenIdentifier(@"ConnectionLostDialog", @"Default");
        public static readonly ScreenIdentifier HappinessDialogIdentifier = new ScreenIdentifier(@"HappinessDialog", @"Default");
        public static readonly ScreenIdentifier PendingCoopInvitationDialogIdentifier = new ScreenIdentifier(@"PendingCoopInvitationDialog", @"Default");
        public static readonly ScreenIdentifier CollectionLeagueDialogIdentifier = new ScreenIdentifier(@"CollectionLeagueDialog", @"Default");
        public static readonly ScreenIdentifier CafeInfoDialogIdentifier = new ScreenIdentifier(@"CafeInfoDialog", @"Default");
        public static readonly ScreenIdentifier ShopDialogIdentifier = new ScreenIdentifier(@"ShopDialog", @"Default");
        public static readonly ScreenIdentifier ThemedEventDialogIdentifier = new ScreenIdentifier(@"ThemedEventDialog", @"Default");
        public static readonly ScreenIdentifier CoopMenuDialogIdentifier = new ScreenIdentifier(@"CoopMenuDialog", @"Default");
        public static readonly ScreenIdentifier TraderDialogIdentifier = new ScreenIdentifier(@"TraderDialog", @"Default");
        public static readonly ScreenIdentifier LeagueOverviewRewardDialogIdentifier = new ScreenIdentifier(@"LeagueOverviewRewardDialog", @"Default");
        public static readonly ScreenIdentifier ChooseAccountDialogIdentifier = new ScreenIdentifier(@"ChooseAccountDialog", @"Default");
    }
}
