/*
 * Stores contract reward balancing as a Unity asset. Each contractRewardType has a rarity and an
 * array of rewardShareType entries, and each entry ties a resource to a double factor.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    [System.SerializableAttribute()]
    public class contractRewardType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public int rarity;
        
        public bool raritySpecified;
        
        public rewardShareType[] reward;
        
        /// <summary>
        /// Serves id to IBalancingID, ignoring idSpecified.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    /// <summary>
    /// One share per array entry. Nothing here makes the factors across entries add up to any
    /// total.
    /// </summary>
    [System.SerializableAttribute()]
    public class rewardShareType {
        
        public int resourceId;
        
        public bool resourceIdSpecified;
        
        public double factor;
        
        public bool factorSpecified;
    }
    
    [System.SerializableAttribute()]
    public class listContractRewardType {
        
        public contractRewardType[] contractReward;
    }
    
    [CreateAssetMenu(fileName="contractRewardsTypeSO", menuName="Xsd2So/Create contractRewardsTypeSO", order = 1)]
    public class contractRewardsTypeSO : ScriptableObject { 
        public listContractRewardType list;
    }
}
