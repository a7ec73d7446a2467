/*
 * Describes purchase offer characteristics: each has an id, name, a no-selection flag, a priority
 * group, a farm event id, timing strings for months, days of month, days of week and hours of day,
 * a duration, and a cooldown range. The wrapper array feeds the matching ScriptableObject asset.
 * cooldownMin and cooldownMax have no Specified flags, so an unset bound cannot be told apart from
 * 0, and nothing here checks that min stays at or below max.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class purchaseOfferCharacteristicType : IBalancingID {
        
        /// <remarks/>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <remarks/>
        public string name;
        
        /// <remarks/>
        public bool noSelection;
        
        /// <remarks/>
        public bool noSelectionSpecified;
        
        /// <remarks/>
        public int prioGroupId;
        
        /// <remarks/>
        public bool prioGroupIdSpecified;
        
        /// <remarks/>
        public int farmEventId;
        
        /// <remarks/>
        public bool farmEventIdSpecified;
        
        /// <remarks/>
        public string monthsOfYear;
        
        /// <remarks/>
        public string daysOfMonth;
        
        /// <remarks/>
        public string daysOfWeek;
        
        /// <remarks/>
        public string hoursOfDay;
        
        /// <remarks/>
        public int duration;
        
        /// <remarks/>
        public bool durationSpecified;
        
        /// <remarks/>
        public int cooldownMin;
        
        /// <remarks/>
        public int cooldownMax;









        #region IBalancingID implementation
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
    public class listPurchaseOfferCharacteristicType {
        
        /// <remarks/>
        public purchaseOfferCharacteristicType[] purchaseOfferCharacteristic;
    }
}
