/*
 * Defines building balancing and the shared cost and reward records that other balancing assets
 * reuse. buildingsTypeSO holds listTypeBuildings. Each buildingType carries per-instance level
 * limits and an array of stageType entries. Each stage holds its costs through standardType and
 * premiumType, along with refunds, xp and one buffBuildingType. The balloon offer, coop and
 * library data also use costType, the balloon offer and farm event data use resourceRewardType,
 * and the expansion data uses standardType and premiumType. A change here therefore reaches all of
 * those assets.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    [System.SerializableAttribute()]
    public class buildingRewardType {
        
        /// <summary>
        /// Points at a building by buildingId and at one of its stages by stageId, each with its
        /// own flag.
        /// </summary>
        public int buildingId;
        
        public bool buildingIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
        
        public int stageId;
        
        public bool stageIdSpecified;
    }
    
    [System.SerializableAttribute()]
    public class buildingType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public int farmId;
        
        public bool farmIdSpecified;
        
        public shopCategoryType shopCategory;
        
        public bool shopCategorySpecified;
        
        public bool isPremium;
        
        public bool isPremiumSpecified;
        
        public string backgroundColor;
        
        public string badgeName;
        
        public int requEventId;
        
        public bool requEventIdSpecified;
        
        /// <summary>
        /// xExtent and yExtent each have their own flag, so one can be set while the other still
        /// reads the default 0.
        /// </summary>
        public int xExtent;
        
        public bool xExtentSpecified;
        
        public int yExtent;
        
        public bool yExtentSpecified;
        
        public int maxAmount;
        
        public bool maxAmountSpecified;
        
        /// <summary>
        /// Bools carry Specified flags too, because false is both the default and a valid setting,
        /// and only the flag tells the two apart.
        /// </summary>
        public bool isStoreable;
        
        public bool isStoreableSpecified;
        
        public bool isDestructible;
        
        public bool isDestructibleSpecified;
        
        public string locaKey;
        
        public string idleIcon;
        
        /// <summary>
        /// Stages keep the order the data gives them. stageType.level holds each stage's own
        /// number, and the array index equals it only if the data keeps them in step.
        /// </summary>
        public stageType[] stage;
        
        /// <summary>
        /// Each entry pairs a buildingCount with a requiredPlayerLevel. Nothing here sorts the
        /// array by count.
        /// </summary>
        public reqLevelPerInstanceType[] reqLevelPerInstance;
        
        /// <summary>
        /// Serves id to IBalancingID. A building with idSpecified false still returns whatever id
        /// holds, usually 0.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class costType {
        
        /// <summary>
        /// type is free text beside resourceId. Nothing here limits its values, so the code that
        /// reads it must cope with any string.
        /// </summary>
        public string type;
        
        public int resourceId;
        
        public bool resourceIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
    }
    
    [System.SerializableAttribute()]
    public class pictureRewardType {
        
        public int pictureId;
        
        public bool pictureIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
    }
    
    /// <summary>
    /// premiumType has the same shape as standardType: a required player level plus a cost array.
    /// stageType and expansionType each hold one of each.
    /// </summary>
    [System.SerializableAttribute()]
    public class premiumType {
        
        public int requPlayerLevel;
        
        public bool requPlayerLevelSpecified;
        
        public costType[] cost;
    }
    
    [System.SerializableAttribute()]
    public class randomPoolRewardType {
        
        public int randomPoolId;
        
        public bool randomPoolIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
    }
    
    [System.SerializableAttribute()]
    public class demolishRefundType {
        
        public int resourceId;
        
        public bool resourceIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
    }
    
    [System.SerializableAttribute()]
    public class resourceRewardType {
        
        public int resourceId;
        
        public bool resourceIdSpecified;
        
        public int amount;
        
        public bool amountSpecified;
        
        /// <summary>
        /// target is a plain string with no flag. canBeDoubled has a flag because an unset bool and
        /// false both read false.
        /// </summary>
        public string target;
        
        public bool canBeDoubled;
        
        public bool canBeDoubledSpecified;
    }
    
    [System.SerializableAttribute()]
    public class stageType {
        
        public int level;
        
        public bool levelSpecified;
        
        public int visualLevel;
        
        public bool visualLevelSpecified;
        
        public bool buyable;
        
        public bool buyableSpecified;
        
        public int requPlayerLevel;
        
        public bool requPlayerLevelSpecified;
        
        public int constructionTime;
        
        public bool constructionTimeSpecified;
        
        /// <summary>
        /// recipeIDs and boostRecipeIDs hold IDs in one string rather than an int array. Any
        /// splitting or parsing happens in the code that reads them.
        /// </summary>
        public string recipeIDs;
        
        public string boostRecipeIDs;
        
        public int happiness;
        
        public int workers;
        
        public int storageCapacity;
        
        public int soldierCapacity;
        
        public int toolCapacity;
        
        public string improvementIcon;
        
        public standardType standard;
        
        public premiumType premium;
        
        public demolishRefundType[] demolishRefund;
        
        public xpType xp;
        
        /// <summary>
        /// Uses buffBuildingType, declared with the character data. It has the buff fields of
        /// buffType without id, name, factorAdditionMultiplication or
        /// factorAdditionMultiplicationTarget.
        /// </summary>
        public buffBuildingType buff;
    }
    
    [System.SerializableAttribute()]
    public class shownStatType {
        
        /// <summary>
        /// Only bonusValue has a Specified flag; icon and valueType are plain strings.
        /// </summary>
        public string icon;
        
        public double bonusValue;
        
        public bool bonusValueSpecified;
        
        public string valueType;
    }
    
    [System.SerializableAttribute()]
    public class standardType {
        
        public int requPlayerLevel;
        
        public bool requPlayerLevelSpecified;
        
        public costType[] cost;
    }
    
    [System.SerializableAttribute()]
    public class unlockedBuildingType {
        
        public int eventId;
        
        public bool eventIdSpecified;
        
        public int buildingId;
        
        public bool buildingIdSpecified;
        
        public int level;
        
        public bool levelSpecified;
    }
    
    /// <summary>
    /// Wraps the unlockedBuilding array in its own class, as coopLvlUnlockedItemsType does for
    /// projects.
    /// </summary>
    [System.SerializableAttribute()]
    public class unlockedItemsType {
        
        public unlockedBuildingType[] unlockedBuilding;
    }
    
    [System.SerializableAttribute()]
    public class reqLevelPerInstanceType {
        
        public int buildingCount;
        
        public bool buildingCountSpecified;
        
        public int requiredPlayerLevel;
        
        public bool requiredPlayerLevelSpecified;
    }
    
    [System.SerializableAttribute()]
    public class xpType {
        
        /// <summary>
        /// target and credit are strings without flags; only amount has one.
        /// </summary>
        public string target;
        
        public string credit;
        
        public int amount;
        
        public bool amountSpecified;
    }
    
    [System.SerializableAttribute()]
    public class listTypeBuildings {
        
        public buildingType[] building;
    }
    
    /// <summary>
    /// Adds an editor Create menu entry that makes a buildingsTypeSO asset.
    /// </summary>
    [CreateAssetMenu(fileName="buildingsTypeSO", menuName="Xsd2So/Create buildingsTypeSO", order = 1)]
    public class buildingsTypeSO : ScriptableObject { 
        public listTypeBuildings list;
    }
}
