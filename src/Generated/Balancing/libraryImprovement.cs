/*
 * Holds a library improvement's balancing data: id, name, linked resource id, localisation keys
 * and level entries, plus a wrapper whose array carries every record into the matching
 * ScriptableObject asset. Id exposes the raw id to IBalancingID lookups.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    [System.Serializable]
    public class libraryImprovementType : IBalancingID
    {   
        /// <summary>
        /// unique id
        /// </summary>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <summary>
        /// display name
        /// </summary>
        public string name;
        
        /// <summary>
        /// corresponding resourceId
        /// </summary>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <remarks/>
        public string locaKeyTitle;
        
        /// <remarks/>
        public string locaKeyDesc;
        
        /// <remarks/>
        public libraryImprovementLevelType[] level;









        #region IBalancingID implementation
        /// <summary>
        /// Returns id whether or not idSpecified is set, so a record that never got an id is keyed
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
    public class listTypeLibraryImprovements
    {       
        /// <remarks/>
        public libraryImprovementType[] libraryImprovement;
    }
}
