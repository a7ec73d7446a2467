namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class buyValueType {
        
        /// <remarks/>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;

        /// <remarks/>
        public int amount;

        /// <remarks/>
        public bool amountSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class sellValueType {
        
        /// <remarks/>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;

        /// <remarks/>
        public int amount;

        /// <remarks/>
        public bool amountSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class goldValueType {
        
        /// <remarks/>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public double amount;
        
        /// <remarks/>
        public bool amountSpecified;
    }

    /// <summary>
    /// Resource definition. Units differ between fields: timeValue is in milliseconds, while the
    /// recipe productionTime is in seconds, so 1500 here means 1.5 s. A storageLimit of 0 means
    /// unlimited, not zero. goldValue.amount is a double, unlike the int buy and sell amounts.
    /// buyValue, sellValue and goldValue may be null.
    /// </summary>
    [System.Serializable()]
    public class resourceType : IBalancingID
    {
       /// <summary>
       /// unique id of the resource
       /// </summary>
       public int id;
       
       /// <remarks/>
       public bool idSpecified;
       
       /// <summary>
       /// name or identifier; shouldn't be used in code
       /// </summary>
       public string name;
       
       /// <summary>
       /// type of the resource, only important if this is a bonusResource or needed for a quest
       /// </summary>
       public string type;
       
       /// <summary>
       /// maximum amount of this resource allowed (0 = infinite amount and furthermore no MAX display will be shown)
       /// </summary>
       public int storageLimit;
       
       /// <remarks/>
       public bool storageLimitSpecified;
       
       /// <summary>
       /// time in milliseconds it takes to gain this resource (buildings with this resource as the only product will update according to this value)
       /// </summary>
       public int timeValue;
       
       /// <remarks/>
       public bool timeValueSpecified;
       
       /// <summary>
       /// this resource can only be targeted from offers, not buildings and it gets a special description with extra info attached
       /// </summary>
       public int onlyFromOffer;
       
       /// <remarks/>
       public bool onlyFromOfferSpecified;
       
       /// <summary>
       /// if true the resource will be only displayed and does not get into the accounting system, when player leaves farm
       /// </summary>
       public bool notPersistent;
       
       /// <remarks/>
       public bool notPersistentSpecified;
       
       /// <summary>
       /// MANDANT_RELEVANT
       /// </summary>
       public string premiumType;
       
       /// <remarks/>
       public string locaKey;
       
       /// <remarks/>
       public string descLocakey;
       
       /// <remarks/>
       public buyValueType buyValue;
       
       /// <remarks/>
       public sellValueType sellValue;
       
       /// <remarks/>
       public goldValueType goldValue;
       
       /// <remarks/>
       public shownStatType[] shownStat;









       #region IBalancingID implementation
       /// <summary>
       /// Resource key, referenced as resourceId across rewards, costs and tasks; an unset id reads
       /// as 0.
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
    public class listResourceType {
        
        /// <remarks/>
        public resourceType[] resource;
    }
}
