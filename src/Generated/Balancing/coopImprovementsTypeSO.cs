/*
 * Describes coop improvements as a Unity asset. coopImprovementsTypeSO holds
 * listTypeCoopImprovements, and each coopImprovementType has presentation strings, an array of
 * levels and an array of buffDuration entries. A level refers to its buff only through buffId and
 * lists its costs with the shared costType.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    /// <summary>
    /// Pairs a resource and an amount with a duration. All three are separate ints with separate
    /// flags.
    /// </summary>
    [System.SerializableAttribute()]
    public class buffDurationType {
        
        public int resourceId;
        
        public bool resourceIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
        
        public int duration;
        
        public bool durationSpecified;
    }
    
    [System.SerializableAttribute()]
    public class coopImprovementLevelType {
        
        public int level;
        
        public bool levelSpecified;
        
        /// <summary>
        /// visualLevel is kept apart from level, so the number shown and the level number can
        /// differ.
        /// </summary>
        public int visualLevel;
        
        public bool visualLevelSpecified;
        
        public int buffId;
        
        public bool buffIdSpecified;
        
        public costType[] cost;
    }
    
    [System.SerializableAttribute()]
    public class coopImprovementType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public string graphic;
        
        public string icon;
        
        public string locaKeyTitle;
        
        public string locaKeyDesc;
        
        public coopImprovementLevelType[] level;
        
        public buffDurationType[] buffDuration;
        
        /// <summary>
        /// Returns id for IBalancingID even when idSpecified is false.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listTypeCoopImprovements {
        
        public coopImprovementType[] coopImprovement;
    }
    
    [CreateAssetMenu(fileName="coopImprovementsTypeSO", menuName="Xsd2So/Create coopImprovementsTypeSO", order = 1)]
    public class coopImprovementsTypeSO : ScriptableObject { 
        public listTypeCoopImprovements list;
    }
}
