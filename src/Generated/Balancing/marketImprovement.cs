/*
 * Describes market improvements: each record has an id, name, type, linked resource, icon,
 * localisation keys and a level array. Every level carries a slot bonus, an onTop value, a factor
 * addition, an unlock requirement on a stage level and a cost list. The list wrapper feeds the
 * matching ScriptableObject asset, and Id serves IBalancingID lookups.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <summary>
    /// An unset stageLevel reads as 0, so only stageLevelSpecified tells a missing requirement from
    /// a real stage level of 0.
    /// </summary>
    [System.Serializable]
    public class marketImprUnlockRequirementType
    {
        
        /// <remarks/>
        public int stageLevel;
        
        /// <remarks/>
        public bool stageLevelSpecified;
    }

    [System.Serializable]
    public class marketImprovementLevelType
    {
        
        /// <summary>
        /// level is the entry's own number, separate from its array index; nothing here keeps the
        /// two in step or keeps the array sorted.
        /// </summary>
        public int level;
        
        /// <remarks/>
        public bool levelSpecified;
        
        /// <remarks/>
        public int slotBonus;
        
        /// <remarks/>
        public bool slotBonusSpecified;
        
        /// <remarks/>
        public int onTop;
        
        /// <remarks/>
        public bool onTopSpecified;
        
        /// <remarks/>
        public double factorAddition;
        
        /// <remarks/>
        public bool factorAdditionSpecified;
        
        /// <remarks/>
        public marketImprUnlockRequirementType unlockRequirement;
   
        /// <remarks/>
        public costType[] cost;
    }

    [System.Serializable]
    public class marketImprovementType : IBalancingID
    {   
        /// <summary>
        /// unique id
        /// </summary>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <summary>
        /// display name
        /// </summary>
        public string name;
        
        /// <remarks/>
        public string type;
        
        /// <summary>
        /// corresponding resourceId
        /// </summary>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public string icon;
        
        /// <remarks/>
        public string locaKeyTitle;
        
        /// <remarks/>
        public string locaKeyDesc;
        
        /// <remarks/>
        public marketImprovementLevelType[] level;









        #region IBalancingID implementation
        /// <summary>
        /// Returns id as stored, ignoring idSpecified.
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
    public class listTypeMarketImprovements
    {       
        /// <remarks/>
        public marketImprovementType[] marketImprovement;
    }
}
