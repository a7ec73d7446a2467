/*
 * Describes shop packages for balancing: each package has an id, name, type, purchase gates on
 * league, player and co-op level, a purchase cap, display fields, and arrays of costs, building,
 * random pool, resource and picture rewards plus shown stats. shownStat2Type is one stat line
 * shown for a package. The bool fields buyable, instantGrant and useResourceStats each have their
 * own Specified flag, so a false value and a missing one read the same unless the flag is checked;
 * likewise an unset maxPurchases reads as 0. The wrapper array is what the matching
 * ScriptableObject asset serializes.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class shownStat2Type {
        
        /// <remarks/>
        public string icon;
        
        /// <remarks/>
        public double bonusValue;
        
        /// <remarks/>
        public bool bonusValueSpecified;
        
        /// <remarks/>
        public string valueType;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class packageType : IBalancingID {
        
        /// <remarks/>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <remarks/>
        public string name;
        
        /// <remarks/>
        public string type;
        
        /// <remarks/>
        public int requLeagueLevel;
        
        /// <remarks/>
        public bool requLeagueLevelSpecified;
        
        /// <remarks/>
        public bool buyable;
        
        /// <remarks/>
        public bool buyableSpecified;
        
        /// <remarks/>
        public int requPlayerLevel;
        
        /// <remarks/>
        public bool requPlayerLevelSpecified;

        /// <remarks/>
        public int requCoopLevel;

        /// <remarks/>
        public bool requCoopLevelSpecified;

        /// <remarks/>
        public int maxPurchases;
        
        /// <remarks/>
        public bool maxPurchasesSpecified;
        
        /// <remarks/>
        public bool instantGrant;
        
        /// <remarks/>
        public bool instantGrantSpecified;
        
        /// <remarks/>
        public string backgroundColor;
        
        /// <remarks/>
        public string badgeName;
        
        /// <remarks/>
        public string packageIcon;
        
        /// <remarks/>
        public string packageTypeIcon;
        
        /// <remarks/>
        public string locaKey;
        
        /// <remarks/>
        public bool useResourceStats;
        
        /// <remarks/>
        public bool useResourceStatsSpecified;
        
        /// <remarks/>
        public costType[] cost;
        
        /// <remarks/>
        public buildingRewardType[] buildingReward;
        
        /// <remarks/>
        public randomPoolRewardType[] randomPoolReward;
        
        /// <remarks/>
        public resourceRewardType[] resourceReward;
        
        /// <remarks/>
        public shownStat2Type[] shownStat;
        
        /// <remarks/>
        public pictureRewardType[] pictureReward;










        #region IBalancingID implementation
        /// <summary>
        /// Returns id as stored, ignoring idSpecified, so a package with no id is keyed as 0 like
        /// any other unset one.
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
        }
        #endregion
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class listPackageType {
        
        /// <remarks/>
        public packageType[] package;
    }
}
