/*
 * Describes outside buildings for balancing: each building has an id, name, unlock level,
 * localisation keys, buff icon and an ordered array of stages. A stage carries its level and
 * visual level, storage capacity, free treat cooldown, required XP, buff ids, costs and stat lines
 * to show, each stat line an icon, bonus value and value type. Every optional number has a paired
 * Specified flag, because an unset int reads as 0 and the flag alone tells the two apart. Text
 * fields such as availableStackSizes, recipeIds and allowedInput stay raw strings, so any parsing
 * is left to the reader. listTypeOutsideBuildings is the array the matching ScriptableObject asset
 * serializes.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class outskirtsXpType {
        
        /// <remarks/>
        public string target;
        
        /// <remarks/>
        public string credit;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class outskirtsShownStatType {
        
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
    public class outsideBuildingStageType {
        
        /// <remarks/>
        public int level;
        
        /// <remarks/>
        public bool levelSpecified;
        
        /// <remarks/>
        public int visualLevel;
        
        /// <remarks/>
        public bool visualLevelSpecified;
        
        /// <remarks/>
        public int storageCapacity;
        
        /// <remarks/>
        public bool storageCapacitySpecified;
        
        /// <remarks/>
        public int freeTreatCooldown;
        
        /// <remarks/>
        public bool freeTreatCooldownSpecified;
        
        /// <remarks/>
        public string availableStackSizes;
        
        /// <remarks/>
        public int requiredXp;
        
        /// <remarks/>
        public bool requiredXpSpecified;
        
        /// <remarks/>
        public string recipeIds;
        
        /// <remarks/>
        public string allowedInput;
        
        /// <remarks/>
        public int buffId;
        
        /// <remarks/>
        public bool buffIdSpecified;
        
        /// <remarks/>
        public int farmClubBuffId;
        
        /// <remarks/>
        public bool farmClubBuffIdSpecified;
        
        /// <remarks/>
        public costType[] cost;
        
        /// <remarks/>
        public outskirtsShownStatType[] shownStat;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class outsideBuildingType : IBalancingID {
        
        /// <remarks/>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <remarks/>
        public string name;
        
        /// <remarks/>
        public int unlockLevel;
        
        /// <remarks/>
        public bool unlockLevelSpecified;
        
        /// <remarks/>
        public string locaKey;

        /// <remarks/>
        public string locaKeyUpgradeDesc;

        /// <remarks/>
        public string buffIcon;
        
        /// <remarks/>
        public outsideBuildingStageType[] outsideBuildingStage;









        #region IBalancingID implementation
        /// <summary>
        /// Returns id regardless of idSpecified, so two buildings that were never given an id both
        /// report 0.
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
    public class listTypeOutsideBuildings {
        
        /// <remarks/>
        public outsideBuildingType[] outsideBuilding;
    }
}
