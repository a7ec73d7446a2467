/*
 * Keeps single-valued game constants as plain fields on one ScriptableObject, with no list wrapper
 * and no Specified flags. Because no field has a flag, a value missing from the asset reads as its
 * type's default, and reading code cannot tell that default from a real setting. Fields are
 * independent: nothing here relates one constant to another or checks its range.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    [CreateAssetMenu(fileName="constantsTypeSO", menuName="Xsd2So/Create constantsTypeSO", order = 1)]
    public class constantsTypeSO : ScriptableObject { 
        /// <summary>
        /// Stored as an int, so comparisons between versions are numeric.
        /// </summary>
        public int balancingXmlVersion;
        
        /// <summary>
        /// Each UnlockLevel field holds one player level for one feature. Nothing here keeps any of
        /// them above or below another.
        /// </summary>
        public int balloonOfferUnlockLevel;
        
        public int marketUnlockLevel;
        
        public int doghouseUnlockLevel;
        
        public int marketImprovementUnlockLevel;
        
        public int blogInfoUnlockLevel;
        
        public int coopUnlockLevel;
        
        public int coopLeagueUnlockLevel;
        
        public int coopVillageUnlockLevel;
        
        public int questPoolUnlockLevel;
        
        public int barnPremiumUnlockLevel;
        
        public int collectingLeagueUnlockLevel;
        
        public int researchUnlockLevel;
        
        public int playerLeagueUnlockLevel;
        
        public int watertowerUnlockLevel;
        
        public int nurseryUnlockLevel;
        
        public int coopGoldFundsUnlockLevel;
        
        /// <summary>
        /// The three skip factors are doubles, unlike the int limits around them.
        /// </summary>
        public double skipConstructionFactor;
        
        public double skipProductionFactor;
        
        public double skipTrashingFactor;
        
        public int temporaryStorageLimit;
        
        public int playerRankingMinLevel;
        
        public int farmMachineMinLevel;
        
        public int coopRankingMinLevel;
        
        public int coopMemberLimit;
        
        public int sendingLpAmount;
        
        public int sendingLpRewardAmount;
        
        public int sendingLpCooldown;
        
        /// <summary>
        /// The facebook_ values parallel the sendingLp values above and add
        /// facebook_maxLpPerCollect and facebook_maxSavedFriends. The two sets are separate fields
        /// with nothing tying them together.
        /// </summary>
        public int facebook_sendingLpAmount;
        
        public int facebook_sendingLpRewardAmount;
        
        public int facebook_maxLpPerCollect;
        
        public int facebook_sendingLpCooldown;
        
        public int facebook_maxSavedFriends;
        
        public int minGoldForConfirmation;
        
        /// <summary>
        /// These regular expressions are stored as text. A malformed pattern only fails when a
        /// Regex is built from it, which throws ArgumentException.
        /// </summary>
        public string regExCoopNameFull;
        
        public string regExCoopNameSingleSign;
        
        public string regExPlayerNameFull;
        
        public string regExPlayerNameSignleSign;
        
        public string regExCoopDescription;
        
        public int freeWaterCooldown;
        
        public int firstSessionOfferXpThreshold;
        
        public int minimumNumberOfQuests;
        
        /// <summary>
        /// Holds a list in one string, unlike comebackNotificationDurations, so the reader has to
        /// parse it.
        /// </summary>
        public string questsIgnoredByMinimumNumber;
        
        public int initialContractSlots;
        
        public int skipTrashContractAdDailyLimit;
        
        public int offerCharacteristicsDuration;
        
        /// <summary>
        /// The only array among the constants. Its length is whatever the asset holds, possibly
        /// zero.
        /// </summary>
        public int[] comebackNotificationDurations;
        
        /// <summary>
        /// Each league family has its own max, display and per-group amount. Nothing here keeps the
        /// display amount within the max.
        /// </summary>
        public int subLeaguesAmount;
        
        public int playerLeaguesMaxAmount;
        
        public int playerLeaguesDisplayAmount;
        
        public int playerLeaguesAmountPerGroup;
        
        public int coopLeaguesMaxAmount;
        
        public int coopLeaguesDisplayAmount;
        
        public int coopLeaguesAmountPerGroup;
        
        public int collectLeaguesMaxAmount;
        
        public int collectLeaguesDisplayAmount;
        
        public int collectLeaguesAmountPerGroup;
        
        public int minimumNumberOfContracts;
        
        public int welcomeBackLastLoginTime;
        
        public int coopDescCharAmount;
        
        public int coopNewsCharAmount;
        
        public int treatPointsForFreePremiumTreat;
        
        public int dogTreat1ResourceId;
        
        public int dogTreat2ResourceId;
        
        public int freeDogTreatCooldown;
        
        public int doubleDogRewardDailyLimit;
        
        public double balloonOfferRandomFactor;
        
        public int balloonOfferExpiryTime;
        
        public int balloonOfferBufferTime;
        
        public int coopMessageLimit;
        
        public int coopContributionBlockTime;
        
        public int coopFundsDollarPerStack;
        
        public int coopFundsGoldPerStack;
        
        public int coopFundsPerDollarStack;
        
        public int coopFundsPerGoldStack;
        
        public int coopFundMaxStackSize;
        
        public int coopInviteLimit;
        
        public string xpDescLocakey;
        
        public int purchasePointsEventBufferTime;
        
        public int growingGoldOfferId;
        
        /// <summary>
        /// Several IDs kept in a single string, like questsIgnoredByMinimumNumber.
        /// </summary>
        public string subscriptionIds;
        
        /// <summary>
        /// These two durations name seconds as their unit. Other durations here, such as
        /// freeWaterCooldown, name no unit.
        /// </summary>
        public int subscriptionGracePeriodInSeconds;
        
        public int subscriptionLevelResetTimerInSeconds;
        
        public string expansionRecommendedSortOrderMainCastle;
        
        public int orcHuntSpawnDelay;
        
        public int orcHuntSimultaneousMaximum;
        
        public int orcHuntCollectionRewardLevelMultiplier;
        
        /// <summary>
        /// orcHuntRestrictedFeature and orcHuntNotificationDisabled are ints rather than bools, so
        /// the reading code decides what each value means.
        /// </summary>
        public int orcHuntRestrictedFeature;
        
        public int orcHuntNotificationDisabled;
        
        public int orcHuntDailyLimit;
        
        public int noAllianceProbationPeriodUntilXp;
    }
}
