/*
 * Guides the player toward a humus task by choosing one action for the acres-category buildings of
 * the task's farm type. ShowMe sorts them highest level first and then tries, in order: an idle
 * acre with production running, whose menu opens with a matching boost chosen; an idle acre with a
 * finished product, which is focused; any other idle acre, whose menu opens on a flour recipe; an
 * acre under construction or upgrade; and finally the build menu with building 204. The helpers
 * each filter a list afresh and share no state.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using System.Collections.Generic;

namespace PELSALIA.AoK {

    public static class UseHumusExtensions {

        public static void ShowMe(this UseHumusTask task) {
            if (task == null) {
                return;
            }

            // With no acres at all, the build menu opens with 204 preselected, the same fallback
            // used at the end.
            List<BuildingData> buildings = BuildingGroundModel.GetBuildingsByShopCategory(true, task.FarmType, shopCategoryType.acres);
            if (HasBuildings(buildings) == false) {
                OpenBuildingDialog(204);
                return;
            }

            // Descending level order makes index 0 of each filtered list its highest-level match,
            // since the filters keep order.
            buildings.Sort(new BuildingLevelComparer(SortOrderType.Descending, false));

            // Only Idle acres enter this branch. Once any exists, the method returns from inside
            // it even if no menu could be opened.
            List<BuildingData> idleBuildings = GetIdleBuildings(buildings);
            if (HasBuildings(idleBuildings)) {
                // Running here means production data exists with any state but Done, None
                // included.
                List<BuildingData> runningProducingBuildings = GetRunningProducingBuildings(idleBuildings);
                if (HasBuildings(runningProducingBuildings)) {

                    BuildingController buildingController = SceneInfoService.Get<BuildingController>();
                    if (buildingController != null && buildingController.TryGetIsoBuilding(runningProducingBuildings[0].BuildingId, out IsoBuildingComponent isoBuildingComponent) ) {
                        // ChosenBoost is assigned before OpenContextMenu is called.
                        ContextMenuService.ChosenBoost = GetBoost(task, runningProducingBuildings[0]);
                        ContextMenuService.OpenContextMenu(isoBuildingComponent);
                    }
                    return;
                }
                
                //default to show first collecting product on acre
                List<BuildingData> collectProducingBuildings = GetCollectProducingBuildings(idleBuildings);
                if (HasBuildings(collectProducingBuildings)) {
                    // Only the camera focus happens here; no menu or zoom follows.
                    collectProducingBuildings[0].FocusBuildingInIsoView();
                    return;
                }

                //default to food production menu
                BuildingController buildingControllerProduce = SceneInfoService.Get<BuildingController>();
                if (buildingControllerProduce != null && buildingControllerProduce.TryGetIsoBuilding(idleBuildings[0].BuildingId, out IsoBuildingComponent buildingComponentProduce)) {
                    // The menu opens on the recipe that makes flour on the top idle acre, or
                    // RecipesType.None when none does.
                    ContextMenuService.OpenContextMenu(buildingComponentProduce, GetRecipeByResource(idleBuildings[0].AvailableRecipes, ResourcesType.Flour));
                }
                return;
            }

            // Reached when no acre is Idle. The first Constructing or Upgrading acre gets its
            // menu, and the method returns even if no iso component is found.
            List<BuildingData> constructionBuildings = GetConstructionBuildings(buildings);
            if (HasBuildings(constructionBuildings)) {
                BuildingController buildingController = SceneInfoService.Get<BuildingController>();
                if (buildingController != null && buildingController.TryGetIsoBuilding(constructionBuildings[0].BuildingId, out IsoBuildingComponent buildingComponent)) {
                    ContextMenuService.OpenContextMenu(buildingComponent);
                }
                return;
            }

            OpenBuildingDialog(204);
        }

        /// <summary>
        /// Linear search that compares only the first product of each recipe's balancing data with
        /// the resource, and the first match wins. Example: recipes [A, B], where only B's first
        /// product is Flour, return B.
        /// </summary>
        private static RecipesType GetRecipeByResource(IReadOnlyList<RecipesType> recipes, ResourcesType resource) {
            for (int i = 0; i < recipes.Count; i++) {
                var recipeId = recipes[i];
                var recipeData = BalancingDataModel.GetBalancingData<recipeType>((int)recipeId);
                if (recipeData.product[0].resourceId == (int)resource) {
                    return recipeId;
                }
            }

            return RecipesType.None;
        }

        /// <summary>
        /// Opens on the Buildings tab in the foreground with the given id preselected.
        /// </summary>
        private static void OpenBuildingDialog(int buildingTypeId) {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildMenuDialogIdentifier, new BuildMenuProperties() {
                Tab = BuildMenuCategoryType.Buildings,
                PreselectedBuildingId = buildingTypeId,
            }, DialogPriority.Foreground));
        }

        /// <summary>
        /// Keeps buildings whose production is Done; buildings with no data are skipped.
        /// </summary>
        private static List<BuildingData> GetCollectProducingBuildings(IList<BuildingData> buildings) {
            List<BuildingData> outputList = new List<BuildingData>();
            if (HasBuildings(buildings)) {
                for (int i = 0; i < buildings.Count; i++) {
                    BuildingData building = buildings[i];
                    ProductionData productionData = ProductionService.GetProductionData(building.IsMyPlayer, building.FarmType, building.BuildingId);
                    if (productionData != null && productionData.ProductionState == ProductionState.Done) {
                        outputList.Add(building);
                    }
                }
            }
            return outputList;
        }
        
        /// <summary>
        /// Among buildings with production data, this is the complement of the Done filter.
        /// Buildings with no data are left out of both.
        /// </summary>
        private static List<BuildingData> GetRunningProducingBuildings(IList<BuildingData> buildings) {
            List<BuildingData> outputList = new List<BuildingData>();
            if (HasBuildings(buildings)) {
                for (int i = 0; i < buildings.Count; i++) {
                    BuildingData building = buildings[i];
                    ProductionData productionData = ProductionService.GetProductionData(building.IsMyPlayer, building.FarmType, building.BuildingId);
                    if (productionData != null && productionData.ProductionState != ProductionState.Done) {
                        outputList.Add(building);
                    }
                }
            }
            return outputList;
        }
        
        
        /// <summary>
        /// Accepts Constructing or Upgrading buildings without looking at remaining time.
        /// </summary>
        private static List<BuildingData> GetConstructionBuildings(IList<BuildingData> buildings) {
            List<BuildingData> outputList = new List<BuildingData>();
            if (HasBuildings(buildings)) {
                for (int i = 0; i < buildings.Count; i++) {
                    BuildingData building = buildings[i];
                    if (building.BuildingState == BuildingState.Constructing || building.BuildingState == BuildingState.Upgrading) {
                        outputList.Add(building);
                    }
                }
            }
            return outputList;
        }

        /// <summary>
        /// Keeps only buildings whose state is Idle.
        /// </summary>
        private static List<BuildingData> GetIdleBuildings(IList<BuildingData> buildings) {
            List<BuildingData> outputList = new List<BuildingData>();
            if (HasBuildings(buildings)) {
                for (int i = 0; i < buildings.Count; i++) {
                    BuildingData building = buildings[i];
                    if (building.BuildingState == BuildingState.Idle) {
                        outputList.Add(building);
                    }
                }
            }
            return outputList;
        }

        private static bool HasBuildings(ICollection<BuildingData> buildings) {
            return buildings != null && buildings.Count > 0;
        }

        /// <summary>
        /// The outer loop runs over the building's boost recipes, so the building's order decides
        /// which match is returned, not the task's. Example: boosts [X, Y] with task ids [Y, X]
        /// return X.
        /// </summary>
        private static RecipesType GetBoost(UseHumusTask task, BuildingData building) {
            for (int i = 0; i < building.BoostRecipes.Length; i++) {
                RecipesType boost = building.BoostRecipes[i];
                for (int j = 0; j < task.RecipesIds.Count; j++) {
                    int recipeId = task.RecipesIds[j];
                    if ((int)boost == recipeId) {
                        return boost;
                    }
                }
            }
            return RecipesType.None;
        }
        
    }

}
