/*
 * Holds a building's construction state for one player's farm, keyed by building id, together with
 * a settable remaining progress time that other code updates, for example by zeroing it on
 * demolish.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class ConstructionData : BasicData, IProgressData
    {
        public readonly BuildingState BuildingState;

        public ConstructionData(bool isMyPlayer, FarmsType farmType, int buildingId, BuildingState buildingState) : base(
            isMyPlayer, farmType)
        {
            BuildingId = buildingId;
            this.BuildingState = buildingState;
        }

        public int BuildingId { get; }
        public ProgressTime RemainingTime { get; set; }
    }
}
