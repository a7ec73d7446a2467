/*
 * Indicator data for a building. A tap looks up the building's scene object by id through the
 * BuildingController and runs the farm click behaviour on it, doing nothing if either lookup
 * fails.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class BuildingIndicatorObject : IIndicatorObject
    {
        public Vector3 IndicatorPosition { get; set; }
        public BuildingData BuildingData { private get; set; }

        public void OnIndicatorTapped()
        {
            var buildingController = SceneInfoService.Get<BuildingController>();
            if (buildingController != null && buildingController.TryGetIsoBuilding(BuildingData.BuildingId, out var isoBuilding))
            {
                FarmStateService.ExecuteBuildingClickBehaviour(isoBuilding);
            }
        }
    }
}
