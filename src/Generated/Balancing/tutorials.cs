/*
 * Describes categories for balancing. A category has an id, name, event id, localisation key and
 * icon, plus arrays of item references to buildings, events, packages, research, resources,
 * building stages and league rewards. Most item types wrap a single id with its Specified flag;
 * resource items also carry two description keys. A building stage pairs a stage number with
 * recipe items and locked recipe items, two types of the same shape kept apart so each stage holds
 * the two lists separately. A league reward ties a league level to free and gold package ids and a
 * purchase offer id.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class buildingItemType {
        
        /// <remarks/>
        public int buildingId;
        
        /// <remarks/>
        public bool buildingIdSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class eventItemType {
        
        /// <remarks/>
        public int eventId;
        
        /// <remarks/>
        public bool eventIdSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class packageItemType {
        
        /// <remarks/>
        public int packageId;
        
        /// <remarks/>
        public bool packageIdSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class researchItemType {
        
        /// <remarks/>
        public int researchId;
        
        /// <remarks/>
        public bool researchIdSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class resourceItemType {
        
        /// <remarks/>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public string locaKeyDesc1;
        
        /// <remarks/>
        public string locaKeyDesc2;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class recipeItemType {
        
        /// <remarks/>
        public int recipeId;
        
        /// <remarks/>
        public bool recipeIdSpecified;
    }

    /// <remarks/>
    [System.Serializable()]
    public class lockedRecipeItemType
    {
        
        /// <remarks/>
        public int recipeId;
        
        /// <remarks/>
        public bool recipeIdSpecified;
    }

    /// <remarks/>
    [System.Serializable()]
    public class leagueRewardsType {
        
        /// <remarks/>
        public int leagueLevel;
        
        /// <remarks/>
        public bool leagueLevelSpecified;
        
        /// <remarks/>
        public int freePackageId;
        
        /// <remarks/>
        public bool freePackageIdSpecified;
        
        /// <remarks/>
        public int goldPackageId;
        
        /// <remarks/>
        public bool goldPackageIdSpecified;
        
        /// <remarks/>
        public int purchaseOfferId;
        
        /// <remarks/>
        public bool purchaseOfferIdSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class buildingStageType {
        
        /// <remarks/>
        public int stage;
        
        /// <remarks/>
        public bool stageSpecified;
        
        /// <remarks/>
        public recipeItemType[] recipeItem;
        
        /// <remarks/>
        public lockedRecipeItemType[] lockedRecipeItem;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class categoryType : IBalancingID {
        
        /// <remarks/>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <remarks/>
        public string name;
        
        /// <remarks/>
        public int eventId;
        
        /// <remarks/>
        public bool eventIdSpecified;
        
        /// <remarks/>
        public string locaKey;
        
        /// <remarks/>
        public string icon;
        
        /// <remarks/>
        public buildingItemType[] buildingItem;
        
        /// <remarks/>
        public eventItemType[] eventItem;
        
        /// <remarks/>
        public packageItemType[] packageItem;
        
        /// <remarks/>
        public researchItemType[] researchItem;
        
        /// <remarks/>
        public resourceItemType[] resourceItem;
        
        /// <remarks/>
        public buildingStageType[] buildingStage;
        
        /// <remarks/>
        public leagueRewardsType[] leagueReward;









        #region IBalancingID implementation
        /// <summary>
        /// Returns id regardless of idSpecified, so a category never given an id is keyed as 0. The
        /// category's own eventId and the event ids inside eventItem are unrelated to this key;
        /// only id is used. For example, a category with id 3 and eventId 7 answers Id 3.
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
        }
        #endregion
    }
}
