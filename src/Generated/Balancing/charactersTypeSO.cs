/*
 * Declares character balancing for a Unity asset: charactersTypeSO holds a listCharacterType,
 * whose character array lists characterType entries with a loca key and three asset names.
 * buffBuildingType is also declared here, but it is used by stageType in the building data, not by
 * the character classes.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    /// <summary>
    /// Holds one buff inline, with no id of its own. hierarchy, context and target have no
    /// Specified flag, unlike the numeric values.
    /// </summary>
    [System.SerializableAttribute()]
    public class buffBuildingType {
        
        public buffHierarchyType hierarchy;
        
        public int hierarchyId;
        
        public bool hierarchyIdSpecified;
        
        public buffContextType context;
        
        public buffTargetType target;
        
        public int targetId;
        
        public bool targetIdSpecified;
        
        public double addition;
        
        public bool additionSpecified;
        
        public double factorAddition;
        
        public bool factorAdditionSpecified;
        
        public double factorMultiplication;
        
        public bool factorMultiplicationSpecified;
        
        public double onTop;
        
        public bool onTopSpecified;
    }
    
    [System.SerializableAttribute()]
    public class characterType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public string locakey;
        
        public string fullBodyAsset;
        
        public string profilePictureAsset;
        
        public string iconAsset;
        
        /// <summary>
        /// Returns id for IBalancingID lookups, ignoring idSpecified.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listCharacterType {
        
        public characterType[] character;
    }
    
    /// <summary>
    /// Adds an editor Create menu entry for a charactersTypeSO asset.
    /// </summary>
    [CreateAssetMenu(fileName="charactersTypeSO", menuName="Xsd2So/Create charactersTypeSO", order = 1)]
    public class charactersTypeSO : ScriptableObject { 
        public listCharacterType list;
    }
}
