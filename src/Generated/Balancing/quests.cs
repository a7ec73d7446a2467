namespace PELSALIA.AoK.Generated.Balancing
{

    /// <remarks/>
    [System.Serializable()]
    public class questRewardType {
        
        /// <summary>
        /// resourceId of the reward
        /// </summary>
        public int resourceId;
        
        /// <remarks/>
        public bool resourceIdSpecified;
        
        /// <summary>
        /// amount to reward
        /// </summary>
        public int amount;
        
        /// <remarks/>
        public bool amountSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class questUnlockRequirementType {
        
        /// <summary>
        /// quest that needs to be finished before this quest is unlocked (requires end event)
        /// </summary>
        public int questId;
        
        /// <remarks/>
        public bool questIdSpecified;
        
        /// <summary>
        /// minimum playerlevel for the quest to be unlocked
        /// </summary>
        public int playerLevel;
        
        /// <remarks/>
        public bool playerLevelSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class questRemovalConditionType {
        
        /// <summary>
        /// the first time this playerlevel is discovered, the quest will be removed (if not active)
        /// </summary>
        public int playerLevel;
        
        /// <remarks/>
        public bool playerLevelSpecified;
    }
    
    /// <remarks/>
    [System.Serializable()]
    public class questPoolAttributeType {
        
        /// <summary>
        /// minimum playerlevel needed to initially get quest
        /// </summary>
        public int minPlayerLevel;
        
        /// <remarks/>
        public bool minPlayerLevelSpecified;
        
        /// <summary>
        /// maximum playerlevel needed to initially get quest
        /// </summary>
        public int maxPlayerLevel;
        
        /// <remarks/>
        public bool maxPlayerLevelSpecified;
        
        /// <summary>
        /// category in which the quest requirements should be collected
        /// </summary>
        public string category;
    }

    /// <summary>
    /// Quest definition. Its tasks are grouped per kind in questTasksType, and the index field of
    /// each task sets the order across all kinds. unlockRequirement, removalCondition,
    /// poolAttribute, xp, bonusProduction and tasks are references and may be null when absent.
    /// completeByClient has no Specified flag, so it defaults to false, which leaves completion to
    /// the server.
    /// </summary>
    [System.Serializable()]
    public class questType : IBalancingID
    {
        /// <summary>
        /// unique id
        /// </summary>
        public int id;
        
        /// <remarks/>
        public bool idSpecified;
        
        /// <summary>
        /// name for readability
        /// </summary>
        public string name;
        
        /// <summary>
        /// eventId of the quest
        /// </summary>
        public int eventId;
        
        /// <remarks/>
        public bool eventIdSpecified;
        
        /// <summary>
        /// elementId for the element on the farm to focus at start of the quest
        /// </summary>
        public int showMeOnFarmId;
        
        /// <remarks/>
        public bool showMeOnFarmIdSpecified;
        
        /// <summary>
        /// the higher the number the earlier the quest in a sorted list
        /// </summary>
        public int priority;
        
        /// <remarks/>
        public bool prioritySpecified;
        
        /// <summary>
        /// time in seconds quest is available before it is removed automatically
        /// </summary>
        public int timeToLive;
        
        /// <remarks/>
        public bool timeToLiveSpecified;
        
        /// <summary>
        /// which episode the quest belongs to
        /// </summary>
        public int episode;
        
        /// <remarks/>
        public bool episodeSpecified;
        
        /// <summary>
        /// how many quests this one stretches over in this episode
        /// </summary>
        public int numberOfEpisodes;
        
        /// <remarks/>
        public bool numberOfEpisodesSpecified;
        
        /// <summary>
        /// if true, onUnlockQuest will ignore this quest and will search the next one
        /// </summary>
        public bool ignoreReco;
        
        /// <remarks/>
        public bool ignoreRecoSpecified;
        
        /// <summary>
        /// if true, the client will check the progress and send the complete request - otherwise the server will do
        /// </summary>
        public bool completeByClient;
        
        /// <summary>
        /// character who initiates the quest, e.g. farmer_1
        /// </summary>
        public string npc;
        
        /// <summary>
        /// loca key for the quest name
        /// </summary>
        public string locaKeyTitle;
        
        /// <summary>
        /// loca key for the quest start text
        /// </summary>
        public string locaKeyIdle;
        
        /// <summary>
        /// loca key for the quest end text
        /// </summary>
        public string locaKeyEnd;
        
        /// <summary>
        /// the icon at the bottom left next to npc portrait
        /// </summary>
        public string buttonIconLeft;
        
        /// <summary>
        /// the icon at the bottom right next to npc portrait
        /// </summary>
        public string buttonIconRight;
        
        /// <remarks/>
        public questUnlockRequirementType unlockRequirement;
        
        /// <remarks/>
        public questRemovalConditionType removalCondition;
        
        /// <remarks/>
        public questPoolAttributeType poolAttribute;
        
        /// <remarks/>
        public xpType xp;
        
        /// <summary>
        /// reward for completing the start event
        /// </summary>
        public questRewardType[] reward;
        
        /// <remarks/>
        public costType bonusProduction;
        
        /// <remarks/>
        public questTasksType tasks;









        #region IBalancingID implementation
        /// <summary>
        /// Quest lookup key. Quests named in questUnlockRequirementType.questId must match this
        /// value. An unset id reads as 0.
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
    public class listTypeQuests
    {       
        /// <remarks/>
        public questType[] quest;
    }
}
