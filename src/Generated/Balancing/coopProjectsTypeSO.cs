/*
 * Describes coop projects as a Unity asset. coopProjectsTypeSO holds listCoopProjectsType, and
 * each coopProjectType has a required coop level, a buffId and an array of difficulty levels. Each
 * projectDifficultyLevelType sets a duration, a coop xp reward, the resources it requires and the
 * ranking rewards it pays. rankingRewardsType here is a different class from rankingRewardType in
 * the farm event data.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    [System.SerializableAttribute()]
    public class rankingRewardsType {
        
        /// <summary>
        /// Each entry ties an lpAmount to a requiredRank. Nothing here sorts the entries by rank.
        /// </summary>
        public int requiredRank;
        
        public bool requiredRankSpecified;
        
        public int lpAmount;
        
        public bool lpAmountSpecified;
    }
    
    [System.SerializableAttribute()]
    public class requiredResType {
        
        public int resourceId;
        
        public bool resourceIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
        
        /// <summary>
        /// contributionPoints belongs to each required resource, so points are set per resource
        /// rather than per level.
        /// </summary>
        public int contributionPoints;
        
        public bool contributionPointsSpecified;
    }
    
    [System.SerializableAttribute()]
    public class projectDifficultyLevelType {
        
        public int level;
        
        public bool levelSpecified;
        
        /// <summary>
        /// An int with its own flag. When the flag is false, the field holds the default 0.
        /// </summary>
        public int requAccompsPrevLvl;
        
        public bool requAccompsPrevLvlSpecified;
        
        public int duration;
        
        public bool durationSpecified;
        
        public int coopXpReward;
        
        public bool coopXpRewardSpecified;
        
        public requiredResType[] requiredRes;
        
        public rankingRewardsType[] rankingRewards;
    }
    
    [System.SerializableAttribute()]
    public class coopProjectType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public int requCoopLevel;
        
        public bool requCoopLevelSpecified;
        
        public string locakey;
        
        public int buffId;
        
        public bool buffIdSpecified;
        
        /// <summary>
        /// Difficulty levels keep the order the data gives them. Each one's own level field carries
        /// its number.
        /// </summary>
        public projectDifficultyLevelType[] difficultyLevel;
        
        /// <summary>
        /// Serves id to IBalancingID without checking idSpecified.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listCoopProjectsType {
        
        public coopProjectType[] coopProject;
    }
    
    [CreateAssetMenu(fileName="coopProjectsTypeSO", menuName="Xsd2So/Create coopProjectsTypeSO", order = 1)]
    public class coopProjectsTypeSO : ScriptableObject { 
        public listCoopProjectsType list;
    }
}
