/*
 * Describes profile pictures for balancing: an id, a name, a snippets value and an asset name per
 * picture, gathered in a wrapper array that the matching ScriptableObject asset serializes.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class profilePictureType : IBalancingID {
        
        /// <remarks/>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <remarks/>
        public string name;
        
        /// <remarks/>
        public int snippetsValue;
        
        /// <remarks/>
        public bool snippetsValueSpecified;
        
        /// <remarks/>
        public string assetName;









        #region IBalancingID implementation
        /// <summary>
        /// Returns id, ignoring idSpecified; an unset id reads as 0.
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
    public class listProfilePictureType {
        
        /// <remarks/>
        public profilePictureType[] profilePicture;
    }
}
