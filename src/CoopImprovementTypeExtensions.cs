using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Level lookups on coop improvement balancing rows.
    /// </summary>
    public static class CoopImprovementTypeExtensions
    {
        /// <summary>
        /// The row for the given level; null when the improvement has no such level.
        /// </summary>
        public static coopImprovementLevelType GetLevelType(this coopImprovementType improvement, int level)
        {
            if (improvement?.level == null)
            {
                return null;
            }

            foreach (coopImprovementLevelType levelType in improvement.level)
            {
                if (levelType.level == level)
                {
                    return levelType;
                }
            }

            return null;
        }

        /// <summary>
        /// True while a row for the next level exists.
        /// </summary>
        public static bool CanBeUpgraded(this coopImprovementType improvement, int currentLevel)
        {
            return improvement.GetLevelType(currentLevel + 1) != null;
        }
    }
}
