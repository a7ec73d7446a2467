/*
 * Describes purchase offer groups for balancing. A group names a characteristic by id, carries
 * display and localisation fields, platform and level strings, flags and a purchase cap, and holds
 * two arrays: replacement rules and the purchase offers themselves. A replacementType gives caps
 * on player and co-op level, minimum contract slot counts, a growingGoldCompleted flag and the
 * replacementId it points to. A purchaseOfferType gives a package id part, base gold, bonus gold
 * as both a value and a percent, purchase points, and building and resource rewards. The wrapper
 * array is what the matching ScriptableObject asset serializes.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class replacementType
    {
        /// <remarks/>
        public int maxPlayerLevel;

        /// <remarks/>
        public bool maxPlayerLevelSpecified;

        /// <remarks/>
        public int maxCoopLevel;

        /// <remarks/>
        public bool maxCoopLevelSpecified;

        /// <remarks/>
        public int minContractSlots;

        /// <remarks/>
        public bool minContractSlotsSpecified;

        /// <remarks/>
        public int minAdvContractSlots;
        
        /// <remarks/>
        public bool minAdvContractSlotsSpecified;
        
        /// <remarks/>
        public bool growingGoldCompleted;
        
        /// <remarks/>
        public bool growingGoldCompletedSpecified;
        
        /// <remarks/>
        public int replacementId;
        
        /// <remarks/>
        public bool replacementIdSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class purchaseOfferType {
        
        /// <remarks/>
        public string nameId;
        
        /// <remarks/>
        public string shopPackageIdPart;
        
        /// <remarks/>
        public int baseGold;
        
        /// <remarks/>
        public bool baseGoldSpecified;
        
        /// <remarks/>
        public int bonusGoldValue;
        
        /// <remarks/>
        public bool bonusGoldValueSpecified;
        
        /// <remarks/>
        public double bonusGoldPercent;
        
        /// <remarks/>
        public bool bonusGoldPercentSpecified;
        
        /// <remarks/>
        public int purchasePoints;
        
        /// <remarks/>
        public bool purchasePointsSpecified;
        
        /// <remarks/>
        public buildingRewardType[] buildingReward;
        
        /// <remarks/>
        public resourceRewardType[] resourceReward;
    }

    /// <summary>
    /// A group has no id field of its own; it is keyed by purchaseOfferCharacteristicId instead.
    /// </summary>
    [System.Serializable()]
    public class purchaseOfferGroupType : IBalancingID
    {
        /// <remarks/>
        public int purchaseOfferCharacteristicId;
        
        /// <remarks/>
        public bool purchaseOfferCharacteristicIdSpecified;
        
        /// <remarks/>
        public string name;
        
        /// <remarks/>
        public string fixedShopPackagePartId;
        
        /// <remarks/>
        public string offerType;
        
        /// <remarks/>
        public string exclusivePlatforms;
        
        /// <remarks/>
        public string promoteOfferAtLevel;
        
        /// <remarks/>
        public bool shiftlevelIndependent;
        
        /// <remarks/>
        public bool shiftlevelIndependentSpecified;
        
        /// <remarks/>
        public bool showAllPackages;
        
        /// <remarks/>
        public bool showAllPackagesSpecified;
        
        /// <remarks/>
        public int maxPurchases;
        
        /// <remarks/>
        public bool maxPurchasesSpecified;
        
        /// <remarks/>
        public string locaKeyEyecatcher;
        
        /// <remarks/>
        public string locaKeyTitle;
        
        /// <remarks/>
        public string locaKeyFlavour;
        
        /// <remarks/>
        public string backgroundColor;
        
        /// <remarks/>
        public string imageName;
        
        /// <remarks/>
        public string badgeName;
        
        /// <remarks/>
        public replacementType[] replacement;
        
        /// <remarks/>
        public purchaseOfferType[] purchaseOffer;









        #region IBalancingID implementation
        /// <summary>
        /// Returns purchaseOfferCharacteristicId as the IBalancingID key, so groups naming the same
        /// characteristic share one Id, and a group with that id unset reports 0. For example, two
        /// groups that both name characteristic 5 both answer Id 5, so a lookup by Id cannot tell
        /// them apart.
        /// </summary>
        public int Id
        {
            get
            {
                return purchaseOfferCharacteristicId;
            }
        }
        #endregion
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class listPurchaseOfferGroupType {
        
        /// <remarks/>
        public purchaseOfferGroupType[] purchaseOfferGroup;
    }
}
