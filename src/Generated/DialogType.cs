/*
 * Fixed string identifiers for dialogs, one const per dialog, each with a value equal to its own
 * identifier. AllTypes repeats all 80 values in declaration order for code that needs to iterate
 * over every dialog.
 */
namespace PELSALIA.AoK.Generated
{
    /// <summary>
    /// Values are plain strings, so equality checks are ordinal, case-sensitive text matches unless
    /// a caller picks another comparison. The constants can also serve as switch case labels.
    /// </summary>
    public class DialogType
    {
        /// <summary>
        /// Being const, these values are copied into calling code at compile time, so changing one
        /// requires rebuilding every assembly that uses it.
        /// </summary>
        public const string WorkersDialog = "WorkersDialog";
        public const string QuickSellDialog = "QuickSellDialog";
        public const string FeedbackDialog = "FeedbackDialog";
        public const string PaymentDialog = "PaymentDialog";
        public const string CafeDialog = "CafeDialog";
        public const string DonateDialog = "DonateDialog";
        public const string ChooseProfilePictureDialog = "ChooseProfilePictureDialog";
        public const string FishRewardDialog = "FishRewardDialog";
        public const string SelectionDialog = "SelectionDialog";
        public const string UpgradeDialog = "UpgradeDialog";
        public const string FishingGameDialog = "FishingGameDialog";
        public const string PlayerProfileDialog = "PlayerProfileDialog";
        public const string FishingRegisterDialog = "FishingRegisterDialog";
        public const string UpdateDialog = "UpdateDialog";
        public const string BalloonOfferDialog = "BalloonOfferDialog";
        public const string BuildMenuDialog = "BuildMenuDialog";
        public const string BuyCoopImprovementDialog = "BuyCoopImprovementDialog";
        public const string MaintenanceDialog = "MaintenanceDialog";
        public const string PlayerNameDialog = "PlayerNameDialog";
        public const string DoghouseMenuDialog = "DoghouseMenuDialog";
        public const string AdventureDialog = "AdventureDialog";
        public const string FishRestaurantDialog = "FishRestaurantDialog";
        public const string LeaguePromotionDialog = "LeaguePromotionDialog";
        public const string DogRewardDialog = "DogRewardDialog";
        public const string ExpansionDiscountInfoDialog = "ExpansionDiscountInfoDialog";
        public const string ScrollListDialog = "ScrollListDialog";
        public const string LeagueDialog = "LeagueDialog";
        public const string LibraryDialog = "LibraryDialog";
        public const string ContractsDialog = "ContractsDialog";
        public const string MysteryChestRewardDialog = "MysteryChestRewardDialog";
        public const string RateMeDialog = "RateMeDialog";
        public const string InsufficientFundsDialog = "InsufficientFundsDialog";
        public const string PurchasePointEventDialog = "PurchasePointEventDialog";
        public const string ConfirmationDialog = "ConfirmationDialog";
        public const string PaymentMoreDialog = "PaymentMoreDialog";
        public const string RankingListDialog = "RankingListDialog";
        public const string ActivateCoopImprovementDialog = "ActivateCoopImprovementDialog";
        public const string TutorialFinishDialog = "TutorialFinishDialog";
        public const string QuestDialog = "QuestDialog";
        public const string WatchtowerDialog = "WatchtowerDialog";
        public const string SaveEmailDialog = "SaveEmailDialog";
        public const string DifficultSelectionDialog = "DifficultSelectionDialog";
        public const string WaterTowerDialog = "WaterTowerDialog";
        public const string ClaimRewardDialog = "ClaimRewardDialog";
        public const string DonateCoopFundsDialog = "DonateCoopFundsDialog";
        public const string FriendMenuDialog = "FriendMenuDialog";
        public const string SettingsDialog = "SettingsDialog";
        public const string ExpansionDialog = "ExpansionDialog";
        public const string ThemedEventRewardDialog = "ThemedEventRewardDialog";
        /// <summary>
        /// As with the others, the value is exactly the identifier, which here lacks the Dialog
        /// ending most others carry, so code must not assume every value ends that way.
        /// </summary>
        public const string AccountNotFound = "AccountNotFound";
        public const string LevelUpDialog = "LevelUpDialog";
        public const string GeneralMainDialog = "GeneralMainDialog";
        public const string FarmManagementDialog = "FarmManagementDialog";
        public const string AdvisorDialog = "AdvisorDialog";
        public const string DemolishDialog = "DemolishDialog";
        public const string SaveAccountDialog = "SaveAccountDialog";
        public const string FishingImprovementsDialog = "FishingImprovementsDialog";
        public const string AdventureLevelUpDialog = "AdventureLevelUpDialog";
        public const string GoldConfirmationSettingDialog = "GoldConfirmationSettingDialog";
        public const string UpdatedTermsDialog = "UpdatedTermsDialog";
        public const string QuickSkipDialog = "QuickSkipDialog";
        public const string MysteryChestOverviewDialog = "MysteryChestOverviewDialog";
        public const string LeagueRewardDialog = "LeagueRewardDialog";
        public const string BuildingInfoDialog = "BuildingInfoDialog";
        public const string ServerSelectionDialog = "ServerSelectionDialog";
        public const string NurseryDialog = "NurseryDialog";
        public const string FarmMachineInfoDialog = "FarmMachineInfoDialog";
        public const string ChangeRankDialog = "ChangeRankDialog";
        public const string FriendRewardDialog = "FriendRewardDialog";
        public const string ConnectionLostDialog = "ConnectionLostDialog";
        public const string HappinessDialog = "HappinessDialog";
        public const string PendingCoopInvitationDialog = "PendingCoopInvitationDialog";
        public const string CollectionLeagueDialog = "CollectionLeagueDialog";
        public const string CafeInfoDialog = "CafeInfoDialog";
        public const string ShopDialog = "ShopDialog";
        public const string ThemedEventDialog = "ThemedEventDialog";
        public const string CoopMenuDialog = "CoopMenuDialog";
        public const string TraderDialog = "TraderDialog";
        public const string LeagueOverviewRewardDialog = "LeagueOverviewRewardDialog";
        public const string ChooseAccountDialog = "ChooseAccountDialog";

        /// <summary>
        /// Built from literals rather than the constants above, so adding, renaming or removing a
        /// dialog means editing both places. Entries follow the constant order, five per row across
        /// sixteen rows.
        /// </summary>
        public static string[] AllTypes = new string[] 
        { 
            "WorkersDialog", "QuickSellDialog", "FeedbackDialog", "PaymentDialog", "CafeDialog", 
            "DonateDialog", "ChooseProfilePictureDialog", "FishRewardDialog", "SelectionDialog", "UpgradeDialog", 
            "FishingGameDialog", "PlayerProfileDialog", "FishingRegisterDialog", "UpdateDialog", "BalloonOfferDialog", 
            "BuildMenuDialog", "BuyCoopImprovementDialog", "MaintenanceDialog", "PlayerNameDialog", "DoghouseMenuDialog", 
            "AdventureDialog", "FishRestaurantDialog", "LeaguePromotionDialog", "DogRewardDialog", "ExpansionDiscountInfoDialog", 
            "ScrollListDialog", "LeagueDialog", "LibraryDialog", "ContractsDialog", "MysteryChestRewardDialog", 
            "RateMeDialog", "InsufficientFundsDialog", "PurchasePointEventDialog", "ConfirmationDialog", "PaymentMoreDialog", 
            "RankingListDialog", "ActivateCoopImprovementDialog", "TutorialFinishDialog", "QuestDialog", "WatchtowerDialog", 
            "SaveEmailDialog", "DifficultSelectionDialog", "WaterTowerDialog", "ClaimRewardDialog", "DonateCoopFundsDialog", 
            "FriendMenuDialog", "SettingsDialog", "ExpansionDialog", "ThemedEventRewardDialog", "AccountNotFound", 
            "LevelUpDialog", "GeneralMainDialog", "FarmManagementDialog", "AdvisorDialog", "DemolishDialog", 
            "SaveAccountDialog", "FishingImprovementsDialog", "AdventureLevelUpDialog", "GoldConfirmationSettingDialog", "UpdatedTermsDialog", 
            "QuickSkipDialog", "MysteryChestOverviewDialog", "LeagueRewardDialog", "BuildingInfoDialog", "ServerSelectionDialog", 
            "NurseryDialog", "FarmMachineInfoDialog", "ChangeRankDialog", "FriendRewardDialog", "ConnectionLostDialog", 
            "HappinessDialog", "PendingCoopInvitationDialog", "CollectionLeagueDialog", "CafeInfoDialog", "ShopDialog", 
            "ThemedEventDialog", "CoopMenuDialog", "TraderDialog", "LeagueOverviewRewardDialog", "ChooseAccountDialog"
        };
    }
}
