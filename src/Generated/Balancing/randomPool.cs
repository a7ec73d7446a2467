/*
 * Describes random reward pools: each pool has an id, an editor-only name, shown top reward icons
 * and weighted content entries. A content entry holds a weight and arrays of picture rewards,
 * resource rewards and trader pool items, each trader item a trader offer id and an amount.
 * Weights are plain ints with no sum or range kept here, and an unset weight reads as 0. The
 * wrapper array is what the matching ScriptableObject asset serializes.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class topRewardType {
        
        /// <remarks/>
        public string shownIcon;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class poolContentType {
        
        /// <remarks/>
        public int weight;
        
        /// <remarks/>
        public bool weightSpecified;
        
        /// <remarks/>
        public pictureRewardType[] pictureReward;
        
        /// <remarks/>
        public resourceRewardType[] resourceReward;
        
        /// <remarks/>
        public traderPoolType[] traderPoolItem;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class traderPoolType {
        
        /// <remarks/>
        public int traderOfferId;
        
        /// <remarks/>
        public bool traderOfferIdSpecified;
        
        /// <remarks/>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
    }



    [System.Serializable()]
    public class randomPoolType : IBalancingID
    {
        /// <summary>
        /// unique id of the package
        /// </summary>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <summary>
        /// name; in editor only
        /// </summary>
        public string name;
        
        /// <remarks/>
        public topRewardType[] topReward;
        
        /// <remarks/>
        public poolContentType[] poolContent;









        #region IBalancingID implementation
        /// <summary>
        /// Returns id regardless of idSpecified, so a pool with no id is keyed as 0.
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
    public class listRandomPoolsType {
        
        /// <remarks/>
        public randomPoolType[] randomPool;
    }
}
