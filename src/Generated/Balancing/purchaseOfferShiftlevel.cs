/*
 * Describes purchase offer shift levels: each has an id, name, a shift level number, strings for
 * allowed shop packages, required price point and package order, and a no-purchase time before
 * shifting down, gathered in a wrapper array for the matching ScriptableObject asset.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class purchaseOfferShiftlevelType : IBalancingID {
        
        /// <remarks/>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <remarks/>
        public string name;
        
        /// <remarks/>
        public int shiftlevel;

        /// <remarks/>
        public bool shiftlevelSpecified;

        /// <remarks/>
        public string allowedShopPackages;

        /// <remarks/>
        public string requPricePoint;

        /// <remarks/>
        public string packageOrder;

        /// <remarks/>
        public int noPurchaseTimeUntilShiftDown;









        #region IBalancingID implementation
        /// <summary>
        /// Returns id, not shiftlevel; the two are separate fields.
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
    
    /// <remarks/>
    [System.Serializable()]
    public class listPurchaseOfferShiftlevelType {
        
        /// <remarks/>
        public purchaseOfferShiftlevelType[] purchaseOfferShiftlevel;
    }
}
