/*
 * Describes farm expansions as a Unity asset. Each expansionGroupType belongs to a farmId, sets an
 * x and y extent, and lists expansions. Each expansion reuses standardType and premiumType from
 * the building data for its requirements and costs.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    /// <summary>
    /// An expansion has no id, so its position in the group's array is the only thing that tells it
    /// apart from the others.
    /// </summary>
    [System.SerializableAttribute()]
    public class expansionType {
        
        public standardType standard;
        
        public premiumType premium;
    }
    
    [System.SerializableAttribute()]
    public class expansionGroupType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public int farmId;
        
        public bool farmIdSpecified;
        
        public int xExtent;
        
        public bool xExtentSpecified;
        
        public int yExtent;
        
        public bool yExtentSpecified;
        
        public expansionType[] expansion;
        
        /// <summary>
        /// Returns id for IBalancingID, ignoring idSpecified.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listExpansionsType {
        
        public expansionGroupType[] expansionGroup;
    }
    
    [CreateAssetMenu(fileName="expansionsTypeSO", menuName="Xsd2So/Create expansionsTypeSO", order = 1)]
    public class expansionsTypeSO : ScriptableObject { 
        public listExpansionsType list;
    }
}
