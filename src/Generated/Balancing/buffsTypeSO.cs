/*
 * Stores buff balancing as a Unity asset: buffsTypeSO holds a listTypeBuffs whose buff array lists
 * buffType entries. Each buff names a hierarchy, a context and a target, and carries up to five
 * numeric modifiers. Each modifier sits beside a Specified flag, which is the only way to tell a
 * value that was set from the default 0.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    [System.SerializableAttribute()]
    public class buffType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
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
        
        /// <summary>
        /// factorAdditionMultiplicationTarget has its own flag, so it can be present while
        /// factorAdditionMultiplication is absent, or the other way round.
        /// </summary>
        public double factorAdditionMultiplicationTarget;
        
        public bool factorAdditionMultiplicationTargetSpecified;
        
        public double factorAdditionMultiplication;
        
        public bool factorAdditionMultiplicationSpecified;
        
        public double factorMultiplication;
        
        public bool factorMultiplicationSpecified;
        
        public double onTop;
        
        public bool onTopSpecified;
        
        /// <summary>
        /// Returns the stored id even when idSpecified is false. Unity does not serialize
        /// properties, so only the id field is kept in the asset.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listTypeBuffs {
        
        public buffType[] buff;
    }
    
    [CreateAssetMenu(fileName="buffsTypeSO", menuName="Xsd2So/Create buffsTypeSO", order = 1)]
    public class buffsTypeSO : ScriptableObject { 
        public listTypeBuffs list;
    }
}
