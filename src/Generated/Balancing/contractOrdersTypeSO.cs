/*
 * Lists contract order balancing as a Unity asset. contractOrdersTypeSO holds a
 * listContractOrderType, whose contractOrder array gives each order a resource, an amount and
 * rewardPoints, each with a Specified flag.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    [System.SerializableAttribute()]
    public class contractOrderType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public int resourceId;
        
        public bool resourceIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
        
        public int rewardPoints;
        
        public bool rewardPointsSpecified;
        
        /// <summary>
        /// Returns id for IBalancingID whether or not idSpecified is set.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listContractOrderType {
        
        public contractOrderType[] contractOrder;
    }
    
    [CreateAssetMenu(fileName="contractOrdersTypeSO", menuName="Xsd2So/Create contractOrdersTypeSO", order = 1)]
    public class contractOrdersTypeSO : ScriptableObject { 
        public listContractOrderType list;
    }
}
