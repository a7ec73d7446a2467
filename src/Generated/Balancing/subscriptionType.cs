/*
 * Describes subscriptions for balancing: each has an id, name, a shop package id part and an array
 * of stages. A stage has a level, a bonus gold value, buff ids and stat lines, each with an icon,
 * localisation key, bonus value and value type. The wrapper array is what the matching
 * ScriptableObject asset serializes, and Id serves IBalancingID lookups.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class subscriptionBuffType {
        
        /// <remarks/>
        public int buffId;
        
        /// <remarks/>
        public bool buffIdSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class subscriptionStatType {
        
        /// <remarks/>
        public string icon;
        
        /// <remarks/>
        public string locaKey;
        
        /// <remarks/>
        public double bonusValue;
        
        /// <remarks/>
        public bool bonusValueSpecified;
        
        /// <remarks/>
        public string valueType;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class subscriptionStageType {
        
        /// <remarks/>
        public int level;
        
        /// <remarks/>
        public bool levelSpecified;
        
        /// <remarks/>
        public double bonusGold;
        
        /// <remarks/>
        public bool bonusGoldSpecified;
        
        /// <remarks/>
        public subscriptionBuffType[] subscriptionBuff;
        
        /// <remarks/>
        public subscriptionStatType[] subscriptionStat;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class subscriptionType : IBalancingID {
        
        /// <remarks/>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <remarks/>
        public string name;
        
        /// <remarks/>
        public string shopPackageIdPart;
        
        /// <remarks/>
        public subscriptionStageType[] subscriptionStage;









        #region IBalancingID implementation
        /// <summary>
        /// Returns id whatever idSpecified says, so a subscription without an id reports 0. The
        /// stage levels inside play no part in this key.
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
    public class listSubscriptionType {
        
        /// <remarks/>
        public subscriptionType[] subscription;
    }
}
