/*
 * Describes farms as a Unity asset. Each farmType sets coordinate bounds, expansion counts, an
 * unlock requirement with its own farmCostType costs, rewards, and the buildings placed at start.
 * Each farmBuildingType places one building at a level, rotation and coordinate, optionally with a
 * finished recipe.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    [System.SerializableAttribute()]
    public class farmUnlockRequirementType {
        
        public int playerLevel;
        
        public bool playerLevelSpecified;
        
        public farmCostType[] cost;
    }
    
    [System.SerializableAttribute()]
    public class farmRewardType {
        
        public int resourceId;
        
        public bool resourceIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
    }
    
    /// <summary>
    /// Places a building by coordinates and rotation. Each coordinate has its own flag, so a false
    /// flag leaves the default 0 rather than a chosen position.
    /// </summary>
    [System.SerializableAttribute()]
    public class farmBuildingType {
        
        public int buildingId;
        
        public bool buildingIdSpecified;
        
        public int level;
        
        public bool levelSpecified;
        
        public int rotation;
        
        public bool rotationSpecified;
        
        public int coordX;
        
        public bool coordXSpecified;
        
        public int coordY;
        
        public bool coordYSpecified;
        
        public int finishedRecipeId;
        
        public bool finishedRecipeIdSpecified;
    }
    
    [System.SerializableAttribute()]
    public class farmType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public string type;
        
        /// <summary>
        /// Holds expansion indices in one string, not an int array, so they are parsed by the
        /// reader.
        /// </summary>
        public string unlockedExpansionIndices;
        
        /// <summary>
        /// minX, minY, maxX and maxY are four separate values with separate flags. Nothing here
        /// checks that a minimum stays at or below its maximum.
        /// </summary>
        public int minX;
        
        public bool minXSpecified;
        
        public int minY;
        
        public bool minYSpecified;
        
        public int maxX;
        
        public bool maxXSpecified;
        
        public int maxY;
        
        public bool maxYSpecified;
        
        public int expansionsX;
        
        public bool expansionsXSpecified;
        
        public int expansionsY;
        
        public bool expansionsYSpecified;
        
        /// <summary>
        /// A single requirement object. Its cost array uses farmCostType, not the shared costType.
        /// </summary>
        public farmUnlockRequirementType unlockRequirement;
        
        public farmRewardType[] reward;
        
        public farmBuildingType[] building;
        
        /// <summary>
        /// Returns id for IBalancingID.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    /// <summary>
    /// Same fields as demolishRefundType, with no type string as costType has.
    /// </summary>
    [System.SerializableAttribute()]
    public class farmCostType {
        
        public int resourceId;
        
        public bool resourceIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
    }
    
    [System.SerializableAttribute()]
    public class listFarmType {
        
        public farmType[] farm;
    }
    
    [CreateAssetMenu(fileName="farmsTypeSO", menuName="Xsd2So/Create farmsTypeSO", order = 1)]
    public class farmsTypeSO : ScriptableObject { 
        public listFarmType list;
    }
}
