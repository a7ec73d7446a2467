/*
 * Holds balloon offer balancing as a Unity asset. A balloonOfferContentsTypeSO owns one
 * listTypeBalloonOfferContents, whose array holds balloonOfferContentType entries. Each entry has
 * unlock requirements and an array of per-level settings. The level entries reuse costType,
 * resourceRewardType and pictureRewardType from the building data, so any change to those classes
 * changes how this asset's stored data is read.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    using UnityEngine;
    
    
    [System.SerializableAttribute()]
    public class balloonOfferContentLevelType {
        
        /// <summary>
        /// An int field defaults to 0, so levelSpecified, not level, shows whether a level was set.
        /// weight and discount are paired with their flags in the same way.
        /// </summary>
        public int level;
        
        public bool levelSpecified;
        
        public int weight;
        
        public bool weightSpecified;
        
        public double discount;
        
        public bool discountSpecified;
        
        /// <summary>
        /// Each level has a single cost here, where standardType and premiumType hold cost arrays.
        /// </summary>
        public costType cost;
        
        public resourceRewardType[] resourceReward;
        
        public pictureRewardType[] pictureReward;
    }
    
    [System.SerializableAttribute()]
    public class balloonOfferContentUnlockRequType {
        
        public int playerLevel;
        
        public bool playerLevelSpecified;
    }
    
    [System.SerializableAttribute()]
    public class balloonOfferContentType : IBalancingID {
        
        public int id;
        
        public bool idSpecified;
        
        public string name;
        
        public int balloonOfferTypeId;
        
        public bool balloonOfferTypeIdSpecified;
        
        public string locaKeyTitle;
        
        public string locaKeyDesc;
        
        public balloonOfferContentUnlockRequType[] unlockRequirement;
        
        /// <summary>
        /// level is an array of balloonOfferContentLevelType here, while inside that class level is
        /// a plain number.
        /// </summary>
        public balloonOfferContentLevelType[] level;
        
        /// <summary>
        /// Serves id to code that works through IBalancingID. It returns id whatever idSpecified
        /// holds, so an entry without an id reports 0.
        /// </summary>
        public int Id {
            get {
                return id;
            }
        }
    }
    
    [System.SerializableAttribute()]
    public class listTypeBalloonOfferContents {
        
        public balloonOfferContentType[] balloonOfferContent;
    }
    
    /// <summary>
    /// Adds an entry to the editor's Create menu that makes a new asset named
    /// balloonOfferContentsTypeSO.
    /// </summary>
    [CreateAssetMenu(fileName="balloonOfferContentsTypeSO", menuName="Xsd2So/Create balloonOfferContentsTypeSO", order = 1)]
    public class balloonOfferContentsTypeSO : ScriptableObject { 
        public listTypeBalloonOfferContents list;
    }
}
