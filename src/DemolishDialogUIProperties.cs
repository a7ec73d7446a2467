/*
 * Carries the building and its balancing type into the demolish dialog.
 */
using JetBrains.Annotations;

namespace PELSALIA.AoK
{
    [UsedImplicitly]
    public class DemolishDialogUIProperties : IUIProperties
    {
        public BuildingData BuildingData;
        public Generated.Balancing.buildingType BuildingType;
    }
}
