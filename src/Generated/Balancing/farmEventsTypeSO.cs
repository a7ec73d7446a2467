/*
 * Describes farm events as a Unity asset. Each farmEventType sets its scheduling (start day, week
 * and time, duration and a cooldown range), an optional bonusProduction, event buffs and an array
 * of difficulty levels. Each difficultyLevelType carries level hints, a start quest, ranking rules
 * and random pools. It also holds three kinds of reward: one farmEventRewardType, groups of point
 * rewards, and ranking rewards, the last two built from resourceRewardType.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    /// <summary>
    /// Same resource and amount shape as farmRewardType, but a separate class.
    /// </summary>
    [System.SerializableAttribute()]
    public class farmEventRewardType {
        
        public int resourceId;
        
        public bool resourceIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
    }
    
    /// <summary>
    /// Rewards unlock at requiredThreshold. Entries keep data order, and nothing here sorts them by
    /// threshold.
    /// </summary>
    [System.SerializableAttribute()]
    public class pointRewardType {
        
        public int requiredThreshold;
        
        public bool requiredThresholdSpecified;
        
        public resourceRewardType[] resourceReward;
    }
    
    [System.SerializableAttribute()]
    public class rankingRewardType {
        
        public int requiredRank;
        
        public bool requiredRankSpecified;
        
        /// <summary>
        /// promotionType is an int with its own flag. leagueXp is paid per rank entry.
        /// </summary>
        public int promotionType;
        
        public bool promotionTypeSpecified;
        
        public int leagueXp;
        
        public bool leagueXpSpecified;
        
        public resourceRewardType[] resourceReward;
    }
    
    /// <summary>
    /// Groups point rewards under a pointRewardId, so one difficulty level can hold several groups.
    /// </summary>
    [System.SerializableAttribute()]
    public class pointRewardsType {
        
        public int pointRewardId;
        
        public bool pointRewardIdSpecified;
        
        public pointRewardType[] pointReward;
    }
    
    [System.SerializableAttribute()]
    public class bonusProductionType {
        
        /// <summary>
        /// buildingIDs holds several IDs in one string, which the reader has to split.
        /// </summary>
        public string buildingIDs;
        
        public int resourceID;
        
        public bool resourceIDSpecified;
        
        public int amount;
        
        public bool amountSpecified;
    }
    
    [System.SerializableAttribute()]
    public class eventBuffType {
        
        /// <summary>
        /// Wraps a single buffID with its flag, so an event lists its buffs as an array of these.
        /// </summary>
        public int buffID;
        
        public bool buffIDSpecified;
    }
    
    [System.SerializableAttribute()]
    public class eventPoolType {
        
        public int randomPoolId;
        
        public bool randomPoolIdSpecified;
    }
    
    [System.SerializableAttribute()]
    public class difficultyLevelType {
        
        public int level;
        
        public bool levelSpecified;
        
        public int addPlayerlevelUnlock;
        
        public bool addPlayerlevelUnlockSpecified;
        
        /// <summary>
        /// recMinLevel and recMaxLevel have separate flags. Nothing here keeps the minimum at or
        /// below the maximum.
        /// </summary>
        public int recMinLevel;
        
        public bool recMinLevelSpecified;
        
        public int recMaxLevel;
        
        public bool recMaxLevelSpecified;
        
        public int startQuestId;
        
        public bool startQuestIdSpecified;
        
        public int minPointsForRanking;
        
        public bool minPointsForRankingSpecified;
        
        /// <summary>
        /// promotionSize and demotionSize are independent counts, each with its own flag.
        /// </summary>
        public int promotionSize;
        
        public bool promotionSizeSpecified;
        
        public int demotionSize;
        
        public bool demotionSizeSpecified;
        
        public eventPoolType[] eventPool;
        
        public farmEventRewardType reward;
        
        public pointRewardsType[] pointRewards;
        
        public rankingRewardType[] rankingReward;
    }
    
    [System.SerializableAttribute()]
    public class farmEventType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public int categoryGroup;
        
        public bool categoryGroupSpecified;
        
        public eventType type;
        
        public bool typeSpecified;
        
        /// <summary>
        /// A bool with a flag, because an unset value and false both read false.
        /// </summary>
        public bool startsOnlyManually;
        
        public bool startsOnlyManuallySpecified;
        
        public int weight;
        
        public bool weightSpecified;
        
        public int targetId;
        
        public bool targetIdSpecified;
        
        public int requPlayerLevel;
        
        public bool requPlayerLevelSpecified;
        
        public int duration;
        
        public bool durationSpecified;
        
        /// <summary>
        /// startDay and startWeek each have a flag, so an event can fix one without the other.
        /// </summary>
        public dayOfWeekType startDay;
        
        public bool startDaySpecified;
        
        public weekOfYearType startWeek;
        
        public bool startWeekSpecified;
        
        /// <summary>
        /// startTime is text, not a time type, so its format is settled by whatever writes and
        /// parses it.
        /// </summary>
        public string startTime;
        
        /// <summary>
        /// cooldownMin and cooldownMax form a range. Nothing here keeps the minimum at or below the
        /// maximum.
        /// </summary>
        public int cooldownMin;
        
        public bool cooldownMinSpecified;
        
        public int cooldownMax;
        
        public bool cooldownMaxSpecified;
        
        public bonusProductionType bonusProduction;
        
        public eventBuffType[] eventBuff;
        
        public difficultyLevelType[] difficultyLevel;
        
        /// <summary>
        /// Returns id for IBalancingID, whatever idSpecified holds.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listFarmEventType {
        
        public farmEventType[] farmEvent;
    }
    
    [CreateAssetMenu(fileName="farmEventsTypeSO", menuName="Xsd2So/Create farmEventsTypeSO", order = 1)]
    public class farmEventsTypeSO : ScriptableObject { 
        public listFarmEventType list;
    }
}
