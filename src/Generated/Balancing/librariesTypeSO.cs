/*
 * Declares library improvement levels. Each level has an onTop value, a stage-level unlock
 * requirement and costs in the shared costType.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    [System.SerializableAttribute()]
    public class libraryImprUnlockRequirementType {
        
        public int stageLevel;
        
        public bool stageLevelSpecified;
    }
    
    [System.SerializableAttribute()]
    public class libraryImprovementLevelType {
        
        public int level;
        
        public bool levelSpecified;
        
        /// <summary>
        /// onTop is an int here, while buffType and buffBuildingType store it as a double.
        /// </summary>
        public int onTop;
        
        public bool onTopSpecified;
        
        public libraryImprUnlockRequirementType unlockRequirement;
        
        public costType[] cost;
    }
}
