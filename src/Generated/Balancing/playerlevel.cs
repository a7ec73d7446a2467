/*
 * Describes player levels for balancing: each entry has an id, name, level number, required XP,
 * contract trash time, balloon offer base cooldown, a reward list and unlocked items, wrapped in
 * an array for the matching ScriptableObject asset. requiredXp is a long, unlike the int fields
 * beside it, so XP thresholds above the int range still fit.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class playerlevelType : IBalancingID {
        
        /// <remarks/>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <remarks/>
        public string name;
        
        /// <remarks/>
        public int level;
        
        /// <remarks/>
        public bool levelSpecified;
        
        /// <remarks/>
        public long requiredXp;

        /// <remarks/>
        public bool requiredXpSpecified;

        /// <remarks/>
        public int contractTrashTime;
        
        /// <remarks/>
        public bool contractTrashTimeSpecified;
        
        /// <remarks/>
        public int balloonOfferBaseCD;
        
        /// <remarks/>
        public bool balloonOfferBaseCDSpecified;
        
        /// <remarks/>
        public resourceRewardType[] reward;
        
        /// <remarks/>
        public unlockedBuildingType[] unlockedItems;









        #region IBalancingID implementation
        /// <summary>
        /// Returns id, not level; the two are separate fields and need not match.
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
    public class listPlayerlevelType {
        
        /// <remarks/>
        public playerlevelType[] playerlevel;
    }
}
