using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Lookups on building balancing rows.
    /// </summary>
    public static class BuildingTypeExtensions
    {
        /// <summary>
        /// The stage for the given level; null when the building has no such stage.
        /// </summary>
        public static stageType GetStageType(this buildingType building, int level)
        {
            if (building?.stage == null)
            {
                return null;
            }

            for (int i = 0; i < building.stage.Length; i++)
            {
                if (building.stage[i].level == level)
                {
                    return building.stage[i];
                }
            }

            return null;
        }
    }
}
