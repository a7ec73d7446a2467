/*
 * Guides the player toward a have-building quest task by taking one on-screen action: focusing the
 * camera on a building, opening its context menu, opening the build menu, or showing a tutorial
 * arrow toward the upgrade control. ShowMe gathers the candidate buildings and narrows them with
 * the private filters, each of which queries BuildingService or ProductionService per building. It
 * then walks a fixed priority order and returns after the first action it takes. The helpers share
 * no state, and each filter builds a new list from the one it is given.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Protobuf;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {

    public static class HaveBuildingExtensions {

        public static void ShowMe(this HaveBuildingTask task) {
            if (task == null) {
                return;
            }

            // Candidates come from the task's shop category when it has one, otherwise from
            // buildings matching the task's building id. Both lookups pass true and the task's
            // farm type.
            List<BuildingData> buildings = task.hasCategory ? BuildingService.GetBuildingsByShopCategory(true, task.FarmType, task.Category) : BuildingGroundModel.GetBuildings(true, task.FarmType, task.BuildingId);
            BuildingData constructingBuilding = null;
            // The running construction is captured before the level filter, because that filter
            // can drop it, for example a Constructing building above Stage or an Upgrading one at
            // Stage. The later branches still use it.
            if (HasBuildings(buildings)) {
                constructingBuilding = GetConstructingBuilding(buildings);
            }
            // Keeps buildings below the task's stage, plus Constructing ones at exactly that
            // stage. Example: Stage 3 keeps idle levels 1 and 2 and a Constructing level 3, but
            // drops an idle level 3.
            buildings = GetRequiredLevelBuildings(buildings, task);
            // Stage 1 always takes this branch. When the filtered list is empty, the
            // finished-construction check finds nothing, so the choice falls to the running
            // construction or to the build menu.
            if (HasBuildings(buildings) == false || task.Stage == 1) {
                List<BuildingData> constructionDoneBuildings = GetConstructionDoneBuildings(buildings);
                if (HasBuildings(constructionDoneBuildings)) {
                    // Only a finished Constructing building is focused, and a finished Upgrading
                    // one is skipped. If none qualifies, nothing happens and the method still
                    // returns below.
                    for (int i = 0; i < constructionDoneBuildings.Count; i++) {
                        BuildingData building = constructionDoneBuildings[i];
                        if (building.BuildingState == BuildingState.Constructing) {
                            FocusAndZoomOnBuilding(building);
                            break;
                        }
                    }
                }
                else if (constructingBuilding != null && constructingBuilding.BuildingState == BuildingState.Constructing) {
                    OpenContextMenuOnBuilding(constructingBuilding);
                }
                else if (task.hasCategory) {
                    OpenBuildingDialog(task.Category, task.BuildingId);
                }
                else {
                    OpenBuildingDialog(task.BuildingId);   
                }
                return;
            }

            // Sorting highest level first makes index 0 the most advanced candidate, and the
            // filters below keep this order.
            buildings.Sort(new BuildingLevelComparer(SortOrderType.Descending, true));

            List<BuildingData> constructionDone = GetConstructionDoneBuildings(buildings);
            // A finished construction counts when completing it reaches the stage, so level plus
            // one must be at least Stage. Example: a level 2 building whose upgrade has finished
            // meets Stage 3.
            if (HasBuildings(constructionDone) && (constructionDone[0].Level + 1) >= task.Stage) {
                FocusAndZoomOnBuilding(constructionDone[0]);
                return;
            }

            // Same level-plus-one test for a construction still running; that building may come
            // from the unfiltered list.
            if (constructingBuilding != null && (constructingBuilding.Level + 1) >= task.Stage) {
                OpenContextMenuOnBuilding(constructingBuilding);
                return;
            }

            // When no candidate has a Done production waiting, the top building's context menu
            // opens together with the upgrade arrow.
            List<BuildingData> collectingProducts = GetCollectingProducts(buildings);
            if (HasBuildings(collectingProducts) == false) {
                OpenContextMenuOnBuilding(buildings[0]);
                ShowArrowOnUpgrade();
                return;
            }
            
            // These are buildings with no production data. The first is chosen only if its level
            // is at least the top building's level, which after the descending sort means it is
            // tied for the highest.
            List<BuildingData> nonCollectableBuildings = GetNonProducingOrCollectableBuildings(buildings);
            if (nonCollectableBuildings?.Count > 0 && nonCollectableBuildings[0].Level >= buildings[0].Level) {
                OpenContextMenuOnBuilding(nonCollectableBuildings[0]);
                ShowArrowOnUpgrade();
                return;
            }

            // Fallback on the top building: it is focused first, and its production state then
            // decides whether the menu and arrow follow.
            FocusAndZoomOnBuilding(buildings[0]);
            BuildingController buildingController = SceneInfoService.Get<BuildingController>();

            ProductionData productionData = ProductionService.GetProductionData(buildings[0].IsMyPlayer, task.FarmType, buildings[0].BuildingId);
            // With production active but not Done, the menu and arrow follow the focus. A Done
            // production gets the focus alone.
            if (productionData != null && productionData.ProductionState != ProductionState.None) {
                IsoBuildingComponent isoBuildingComponent;
                if (buildingController != null && buildingController.TryGetIsoBuilding(buildings[0].BuildingId, out isoBuildingComponent)  && productionData.ProductionState != ProductionState.Done) {
                    ContextMenuService.OpenContextMenu(isoBuildingComponent);
                    ShowArrowOnUpgrade();
                }
                return;
            }

            // Reached when the production state is None or no production data exists.
            if (buildingController != null && buildingController.TryGetIsoBuilding(buildings[0].BuildingId, out IsoBuildingComponent buildingComponent)) {
                ContextMenuService.OpenContextMenu(buildingComponent);
                ShowArrowOnUpgrade();
            }
        }

        /// <summary>
        /// Opens the menu only when a BuildingController is in the scene and holds an iso component
        /// for the building id; otherwise nothing happens.
        /// </summary>
        private static void OpenContextMenuOnBuilding(BuildingData building) {
            BuildingController buildingController = SceneInfoService.Get<BuildingController>();
            if (buildingController != null && buildingController.TryGetIsoBuilding(building.BuildingId, out IsoBuildingComponent buildingComponent)) {
                ContextMenuService.OpenContextMenu(buildingComponent);
            }
        }

        /// <summary>
        /// Centers the iso view on the building and zooms with no delay from the current zoom to
        /// the camera's MinSize. It then wiggles the building only if a BuildingController exists,
        /// while the camera steps run either way.
        /// </summary>
        private static void FocusAndZoomOnBuilding(BuildingData buildingToFocus) {
            buildingToFocus.FocusBuildingInIsoView();
            CameraService.MainCamera.CreateInitialZoom(new MainCamera.ZoomingOptions {
                OverrideInitialDelaySeconds = 0,
                ShouldStartZoomFromCurrentZoomLevel = true,
                OverrideFinalZoomLevel = CameraService.MainCamera.MinSize,
            });
            
            BuildingController buildingController = SceneInfoService.Get<BuildingController>();
            if (buildingController == null) {
                return;
            }

            buildingController.WiggleBuilding(buildingToFocus);
        }

        private static List<BuildingData> GetRequiredLevelBuildings(IList<BuildingData> buildings, HaveBuildingTask task) {
            List<BuildingData> outputList = new List<BuildingData>();
            if (HasBuildings(buildings)) {
                for (int i = 0; i < buildings.Count; i++) {
                    BuildingData building = buildings[i];
                    if (building.Level < task.Stage || (building.BuildingState == BuildingState.Constructing && building.Level == task.Stage)) {
                        outputList.Add(building);
                    }
                }
            }
            return outputList;
        }
        
        /// <summary>
        /// Keeps Constructing or Upgrading buildings whose remaining time is zero or less. Like the
        /// other filters here, it returns an empty list, never null, for null or empty input.
        /// </summary>
        private static List<BuildingData> GetConstructionDoneBuildings(IList<BuildingData> buildings) {
            List<BuildingData> outputList = new List<BuildingData>();
            if (HasBuildings(buildings)) {
                for (int i = 0; i < buildings.Count; i++) {
                    BuildingData building = buildings[i];
                    ConstructionData constructionData = BuildingService.GetConstructionData(building.IsMyPlayer, building.FarmType, building.BuildingId);
                    if (building.BuildingState == BuildingState.Constructing || building.BuildingState == BuildingState.Upgrading) {
                        if (constructionData.RemainingTime.RemainingTime <= 0) {
                            outputList.Add(building);
                        }
                    }
                }
            }
            return outputList;
        }
        
        /// <summary>
        /// Returns the first Constructing or Upgrading building that still has time remaining, or
        /// null. The input is enumerated directly, so it must not be null.
        /// </summary>
        private static BuildingData GetConstructingBuilding(IEnumerable<BuildingData> buildings) {
            foreach (BuildingData building in buildings) {
                ConstructionData constructionData = BuildingService.GetConstructionData(building.IsMyPlayer, building.FarmType, building.BuildingId);
                if (building.BuildingState == BuildingState.Constructing || building.BuildingState == BuildingState.Upgrading) {
                    if (constructionData.RemainingTime.RemainingTime > 0) {
                        return building;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps buildings whose production state is Done; buildings with no production data are
        /// skipped.
        /// </summary>
        private static List<BuildingData> GetCollectingProducts(IList<BuildingData> buildings) {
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
        /// Keeps only buildings for which ProductionService returns no production data.
        /// </summary>
        private static List<BuildingData> GetNonProducingOrCollectableBuildings(IList<BuildingData> buildings) {
            List<BuildingData> outputList = new List<BuildingData>();
            if (HasBuildings(buildings)) {
                for (int i = 0; i < buildings.Count; i++) {
                    BuildingData building = buildings[i];
                    ProductionData productionData = ProductionService.GetProductionData(building.IsMyPlayer, building.FarmType, building.BuildingId);
                    if (productionData == null) {
                        outputList.Add(building);
                    }
                }
            }
            return outputList;
        }

        /// <summary>
        /// Null-safe emptiness test, used before every list access in this class.
        /// </summary>
        private static bool HasBuildings(ICollection<BuildingData> buildings) {
            return buildings != null && buildings.Count > 0;
        }

        /// <summary>
        /// Opens the build menu in the foreground with the given id preselected and no tab set.
        /// </summary>
        private static void OpenBuildingDialog(int buildingTypeId) {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildMenuDialogIdentifier, new BuildMenuProperties {
                PreselectedBuildingId = buildingTypeId,
            }, DialogPriority.Foreground));
        }

        /// <summary>
        /// Maps the shop category to a build-menu tab: the two decoration categories go to
        /// Decorations, the long listed group goes to Buildings, and any other category goes to
        /// Current.
        /// </summary>
        private static void OpenBuildingDialog(shopCategoryType category, int buildingId) {
            BuildMenuCategoryType tab;
            switch (category) {
                case shopCategoryType.decorations:
                case shopCategoryType.advDecos:
                    tab = BuildMenuCategoryType.Decorations;
                    break;
                case shopCategoryType.facilities:
                case shopCategoryType.farm:
                case shopCategoryType.residentialBuildings:
                case shopCategoryType.acres:
                case shopCategoryType.chickenCoops:
                case shopCategoryType.pigPens:
                case shopCategoryType.cowBarns:
                case shopCategoryType.goatStables:
                case shopCategoryType.duckCoops:
                case shopCategoryType.appleOrchards:
                case shopCategoryType.cherryOrchards:
                case shopCategoryType.almondOrchards:
                case shopCategoryType.windmills:
                case shopCategoryType.carpenter:
                case shopCategoryType.advResidentials:
                case shopCategoryType.bakery:
                case shopCategoryType.silos:
                case shopCategoryType.ironMine:
                case shopCategoryType.sawMill:
                case shopCategoryType.forge:
                case shopCategoryType.mason:
                case shopCategoryType.stonecutter:
                case shopCategoryType.stoneQuarry:
                case shopCategoryType.woodcutter:
                case shopCategoryType.composters:
                    tab = BuildMenuCategoryType.Buildings;
                    break;
                default:
                    tab = BuildMenuCategoryType.Current;
                    break;
            }

            // A building id of zero or less is passed to the menu as -1.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildMenuDialogIdentifier, new BuildMenuProperties {
                Tab = tab,
                PreselectedBuildingId = buildingId > 0 ? buildingId : -1
            }, DialogPriority.Foreground));
        }
        
        /// <summary>
        /// Shows the tutorial arrow panel on the tutorial layer, anchored bottom-left, positioned
        /// at 150 by 150 and rotated -145 degrees about the z axis.
        /// </summary>
        private static void ShowArrowOnUpgrade() {
            TutorialArrowPanelProperties properties = TutorialArrowPanelProperties.CreateDefault();
            properties.Anchor = AnchorPresets.BottomLeft;
            properties.Arrow.RotationEuler = new UnityEngine.Vector3(0, 0, -145);
            properties.Arrow.Position = new UnityEngine.Vector3(150, 150, 0f);
            
            UIService.OpenPanel(new OpenPanelVO(new ScreenIdentifier("TutorialArrowPanel"), PanelLayerType.Tutorial, properties));
        }
    }

}
