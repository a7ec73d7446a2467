/*
 * Opens the context menu of a building of a given type on the current farm, with a recipe
 * preselected.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ShowContextMenuAction : ATutorialAction
    {
        [SerializeField, Tooltip("The building to open the context menu")]
        private BuildingsType buildingsType;

        [SerializeField, Tooltip("The recipe that is preselected")]
        private RecipesType recipesType;

        protected override void Enter()
        {
            var buildings = BuildingService.GetAllBuildingsByType(true, FarmService.CurrentFarmType, buildingsType);

            // If no such building exists, the controller is missing, or the building has no iso
            // view, nothing opens and no trigger is set here.
            if (buildings.Count > 0)
            {
                // With several buildings of the type, only the first in the returned list is used.
                var buildingData = buildings[0];
                var buildingController = SceneInfoService.Get<BuildingController>();
                IsoBuildingComponent isoBuilding;

                if (buildingController != null && buildingController.TryGetIsoBuilding(buildingData.BuildingId, out isoBuilding))
                {
                    ContextMenuService.OpenContextMenu(isoBuilding, recipesType);
                }
            }
        }

        protected override void Exit()
        {
        }
    }
}
