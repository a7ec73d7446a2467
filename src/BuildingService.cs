/*
 * Acts as a static facade over BuildingGroundModel. Queries and simple commands are forwarded to
 * the model, and the static constructor subscribes to the model's building and construction events
 * and re-raises them through this class's own events. Construction and upgrade flows call the
 * model in a fixed order: a construction record holding a ProgressTime is added, its remaining
 * time is later set to zero by a skip or finish, and a confirm removes the record, raises the
 * level for upgrades and returns the building to Idle. Demolition is not applied locally; it is
 * sent as a server action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class BuildingService
    {
        /// <summary>
        /// Listeners get only the building; the previous state that the model reports is dropped in
        /// OnBuildingStateChanged.
        /// </summary>
        public static event System.Action<BuildingData> BuildingStateChanged;

        public static event System.Action<BuildingData> BuildingAdded;

        public static event System.Action<BuildingData> BuildingRemoved;

        public static event System.Action<FarmsType> BuildingsOverwritten;

        public static event System.Action<BuildingData> ConstructionSkipped;

        public static event System.Action<BuildingData> ConstructionCompleted;

        public static event System.Action<BuildingData> UpgradeFinished;

        /// <summary>
        /// Carries the building together with its rotation flag and grid position from before the
        /// move, as the model reports them.
        /// </summary>
        public static event System.Action<BuildingData, bool, IntVector2> PositionChanged;

        public static event System.Action<BuildingData> ConstructionCollected;

        public static event System.Action<buildingType, Vector2, bool> PreviewShow;

        public static event System.Action PreviewHide;

        public static event System.Action<ConstructionData> ConstructionAdded;

        public static event System.Action<FarmsType, int> ConstructionRemoved;

        public static event System.Action<BuildingData> SelectedBuildingChanged;

        /// <summary>
        /// Runs once, before the first use of any member of this class, so model events raised
        /// before that point are not relayed.
        /// </summary>
        static BuildingService()
        {
            BuildingGroundModel.BuildingStateChanged += OnBuildingStateChanged;
            BuildingGroundModel.BuildingRemoved += OnBuildingRemoved;
            BuildingGroundModel.BuildingAdded += OnBuildingAdded;
            BuildingGroundModel.BuildingMoved += OnBuildingMoved;
            BuildingGroundModel.BuildingsOverwritten += OnBuildingsOverwritten;
            BuildingGroundModel.ConstructionAdded += OnConstructionAdded;
            BuildingGroundModel.ConstructionRemoved += OnConstructionRemoved;
        }

        private static void OnBuildingRemoved(BuildingData buildingData)
        {
            BuildingRemoved.Dispatch(buildingData);
        }

        private static void OnBuildingAdded(BuildingData building)
        {
            BuildingAdded.Dispatch(building);
        }

        private static void OnBuildingStateChanged(BuildingData building, BuildingState oldState)
        {
            BuildingStateChanged.Dispatch(building);
        }

        private static void OnBuildingMoved(BuildingData buildingData, bool oldIsRotated, IntVector2 oldPosition)
        {
            PositionChanged.Dispatch(buildingData, oldIsRotated, oldPosition);
        }

        private static void OnBuildingsOverwritten(FarmsType farmType)
        {
            BuildingsOverwritten.Dispatch(farmType);
        }

        public static ConstructionData GetCurrentConstructionData(bool isMyPlayer, FarmsType farmType)
        {
            var constructionBuilding = GetConstructionBuilding(isMyPlayer, farmType);
            // Returns null when the farm has no building under construction; otherwise the record
            // is looked up by that building's id.
            return constructionBuilding != null ? GetConstructionData(isMyPlayer, farmType, constructionBuilding.BuildingId) : null;
        }

        public static ConstructionData GetConstructionData(bool isMyPlayer, FarmsType farmType, int uniqueBuildingId)
        {
            return BuildingGroundModel.GetConstructionData(isMyPlayer, farmType, uniqueBuildingId);
        }

        public static void RemovePlayerConstructionData(bool isMyPlayer)
        {
            BuildingGroundModel.RemovePlayerConstructionData(isMyPlayer);
        }

        /// <summary>
        /// ConstructionCollected is raised only after the record is removed and the state is set to
        /// Idle, so its listeners see the building in its final state.
        /// </summary>
        public static void ConfirmConstruction(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            BuildingGroundModel.RemoveConstructionData(isMyPlayer, farmType, buildingId);
            ChangeBuildingState(isMyPlayer, farmType, buildingId, BuildingState.Idle);
            var building = BuildingGroundModel.GetBuilding(isMyPlayer, farmType, buildingId);
            ConstructionCollected.Dispatch(building);
        }

        /// <summary>
        /// Cost grows with each started minute: the remaining time is divided by 60 and rounded up,
        /// then multiplied by the balancing factor and rounded up again. With a factor of 1.5, a
        /// remaining time of 150 gives 2.5, rounded to 3, times 1.5 is 4.5, charged as 5.
        /// </summary>
        public static int GetCurrentConstructionSkipCosts(ConstructionData construction)
        {
            // calculate in minutes first
            return Convert.ToInt32(Math.Ceiling(Math.Ceiling(construction.RemainingTime.RemainingTime / 60f) * BalancingDataService.Constants.skipConstructionFactor));
        }

        /// <summary>
        /// Skipping only sets the remaining time to zero and raises ConstructionSkipped. The
        /// building keeps its state until ConfirmConstruction removes the record and sets Idle.
        /// </summary>
        public static void SkipConstruction(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            var building = BuildingGroundModel.GetBuilding(isMyPlayer, farmType, buildingId);
            var constructionData = BuildingGroundModel.GetConstructionData(isMyPlayer, farmType, buildingId);

            if (constructionData != null)
            {
                // Only the remaining part is set to 0 and the total is kept. The record stays in
                // place for the later confirm.
                constructionData.RemainingTime = new ProgressTime(0, constructionData.RemainingTime.TotalTime);
                ConstructionSkipped.Dispatch(building);
            }
            else
            {
                GGLog.LogWarning("No building found for FarmID: " + farmType + "; BuildingID: " + buildingId, LogMessageType.GamePlay);
            }
        }

        /// <summary>
        /// Only notifies listeners and plays the ready sound; neither the construction record nor
        /// the building state changes here.
        /// </summary>
        public static void ConstructionFinished(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            var building = BuildingGroundModel.GetBuilding(isMyPlayer, farmType, buildingId);
            ConstructionCompleted.Dispatch(building);
            AudioService.PlayInteractionSound(InteractionSoundType.ProductionIsReady);
        }

        private static void OnConstructionAdded(ConstructionData data)
        {
            ConstructionAdded.Dispatch(data);
        }

        private static void OnConstructionRemoved(FarmsType farmType, int buildingId)
        {
            ConstructionRemoved.Dispatch(farmType, buildingId);
        }

        /// <summary>
        /// The record with the given time is stored before the state switches to Upgrading, so
        /// handlers of that state change can already find it through GetConstructionData.
        /// </summary>
        public static void StartUpgradeConfirm(bool isMyPlayer, FarmsType farmType, int buildingId, ProgressTime time)
        {
            BuildingGroundModel.AddConstructionData(new ConstructionData(isMyPlayer, farmType, buildingId, BuildingState.Upgrading) { RemainingTime = time });
            ChangeBuildingState(isMyPlayer, farmType, buildingId, BuildingState.Upgrading);
        }

        /// <summary>
        /// Works like SkipConstruction, but for upgrades. The level is not raised here;
        /// ConfirmUpgrade raises it.
        /// </summary>
        public static void FinishUpgrade(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            var building = BuildingGroundModel.GetBuilding(isMyPlayer, farmType, buildingId);
            var constructionData = BuildingGroundModel.GetConstructionData(isMyPlayer, farmType, buildingId);

            if (constructionData != null)
            {
                constructionData.RemainingTime = new ProgressTime(0, constructionData.RemainingTime.TotalTime);
                UpgradeFinished.Dispatch(building);
            }
            else
            {
                GGLog.LogWarning("No building found for FarmID: " + farmType + "; BuildingID: " + buildingId, LogMessageType.GamePlay);
            }
        }

        /// <summary>
        /// The level is raised before the switch to Idle, so by the time the building becomes Idle
        /// its level is already the new one.
        /// </summary>
        public static void ConfirmUpgrade(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            BuildingGroundModel.RemoveConstructionData(isMyPlayer, farmType, buildingId);
            BuildingGroundModel.IncreaseLevel(isMyPlayer, farmType, buildingId);
            ChangeBuildingState(isMyPlayer, farmType, buildingId, BuildingState.Idle);
        }

        /// <summary>
        /// Drops the upgrade record and returns the building to Idle without touching its level, so
        /// it stays at the old level.
        /// </summary>
        public static void CancelUpgradeProcess(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            BuildingGroundModel.RemoveConstructionData(isMyPlayer, farmType, buildingId);
            ChangeBuildingState(isMyPlayer, farmType, buildingId, BuildingState.Idle);
        }

        /// <summary>
        /// The local model is not changed here; the method only checks that the building exists
        /// before a demolish request is sent. The request carries the local player's id; isMyPlayer
        /// only selects which building set is checked.
        /// </summary>
        public static void FinishDemolition(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            var building = BuildingGroundModel.GetBuilding(isMyPlayer, farmType, buildingId);
            if (building != null)
            {
                DemolishServerAction.Send(PlayerService.MyPlayerId, farmType, buildingId);
            }
            else
            {
                GGLog.LogWarning("No building found for FarmID: " + farmType + "; BuildingID: " + buildingId, LogMessageType.GamePlay);
            }
        }

        public static void SetBuilding(BuildingData building)
        {
            BuildingGroundModel.Add(building);
        }

        private static void ChangeBuildingState(bool isMyPlayer, FarmsType farmType, int buildingId, BuildingState state)
        {
            BuildingGroundModel.ChangeBuildingState(isMyPlayer, farmType, buildingId, state);
        }

        public static void SetNewBuildings(bool isMyPlayer, FarmsType farmType, IList<BuildingData> data)
        {
            BuildingGroundModel.SetNewBuildings(isMyPlayer, farmType, data);
        }

        public static BuildingData[] GetAllBuildings(bool isMyPlayer, FarmsType farmType)
        {
            return BuildingGroundModel.GetAllBuildings(isMyPlayer, farmType);
        }

        public static IList<BuildingData> GetAllBuildingsByType(bool isMyPlayer, FarmsType farmType, BuildingsType buildingType)
        {
            // The enum value is cast to the numeric building type id that the model filters by.
            return BuildingGroundModel.GetBuildings(isMyPlayer, farmType, (int) buildingType);
        }

        public static BuildingData GetBuilding(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            return BuildingGroundModel.GetBuilding(isMyPlayer, farmType, buildingId);
        }

        public static int GetBuildingAmout(bool isMyPlayer, FarmsType farmType, int buildingTypeId)
        {
            return BuildingGroundModel.GetBuildingAmount(isMyPlayer, farmType, buildingTypeId);
        }

        public static BuildingData GetConstructionBuilding(bool isMyPlayer, FarmsType farmType)
        {
            return BuildingGroundModel.GetConstructionBuilding(isMyPlayer, farmType);
        }

        public static List<BuildingData> GetBuildingsByShopCategory(bool isMyPlayer, FarmsType farmType, shopCategoryType shopCategory)
        {
            return BuildingGroundModel.GetBuildingsByShopCategory(isMyPlayer, farmType, shopCategory);
        }

        /// <summary>
        /// Try to get a specific level of a building.
        /// If this level doesn't exist (e.g. for unavailable buildings), the first element in the list is returned.
        /// This gives loot probabilities of level 1 for such farm buildings.
        /// </summary>
        public static BuildingData GetBuilding(bool isMyPlayer, FarmsType farmType, int buildingTypeId, int level)
        {
            var myBuildings = BuildingGroundModel.GetBuildings(isMyPlayer, farmType, buildingTypeId);

            // A level of 0 or less skips the search and falls through to the first entry. For
            // example, entries with levels 2 and 3 asked for level 4 return the level-2 entry
            // because it comes first; an empty list returns null.
            if (level > 0)
            {
                for (var i = 0; i < myBuildings.Count; i++)
                {
                    if (myBuildings[i].Level == level)
                    {
                        return myBuildings[i];
                    }
                }
            }

            return myBuildings.Count > 0 ? myBuildings[0] : null;
        }

        /// <summary>
        /// Collects each player building that can produce at least one of the given recipes. A
        /// building is added at most once because the inner loop breaks on the first match, and
        /// buildings with no recipe list are skipped. An empty id collection gives an empty result.
        /// The cost of each Contains call depends on the collection passed, constant for a HashSet.
        /// </summary>
        public static List<BuildingData> GetAllBuildingsForRecipes(ICollection<int> recipeIds)
        {
            var result = new List<BuildingData>();

            var buildings = BuildingGroundModel.GetAllPlayerBuildings();
            for (var i = 0; i < buildings.Count; i++)
            {
                var building = buildings[i];

                var availableRecipes = building.AvailableRecipes;
                if (availableRecipes == null)
                    continue;

                foreach (var availableRecipe in availableRecipes)
                {
                    if (recipeIds.Contains((int) availableRecipe))
                    {
                        result.Add(building);
                        break;
                    }
                }
            }

            return result;
        }

        public static void ShowPreview(BuildingsType buildingsType, Vector2 tileStartPosition, bool isRotated)
        {
			// Listeners receive the balancing record for the type, looked up by the enum's numeric
			// value, rather than the enum itself.
			PreviewShow.Dispatch(BalancingDataService.GetBalancingData<buildingType>((int) buildingsType), tileStartPosition, isRotated);
		}

		public static void HidePreview()
        {
			PreviewHide.Dispatch();
		}

		public static void AddConstructionData(ConstructionData data)
        {
            BuildingGroundModel.AddConstructionData(data);
        }

        /// <summary>
        /// Rebuilds a construction record for an existing building. Buildings that are neither
        /// constructing nor upgrading are ignored.
        /// </summary>
        public static void AddConstructionData(BuildingData building, float remainingTime)
        {
            if (building.BuildingState != BuildingState.Constructing &&
                building.BuildingState != BuildingState.Upgrading)
                return;

            var buildingType = BalancingDataService.GetBalancingData<buildingType>(building.XmlId);

            // During an upgrade the stored level is still the old one, so the next level's stage
            // supplies the duration. A level-2 building being upgraded uses the stage for level 3,
            // while a building under construction uses the stage for its own level.
            var buildingLevel = building.BuildingState == BuildingState.Constructing
                ? building.Level
                : building.Level + 1;
            var stageType = buildingType.GetStageType(buildingLevel);

            // The given remaining time becomes the remaining part, and the stage's
            // constructionTime becomes the total.
            BuildingGroundModel.AddConstructionData(new ConstructionData(building.IsMyPlayer, building.FarmType, building.BuildingId, building.BuildingState) { RemainingTime = new ProgressTime(remainingTime, stageType.constructionTime)});
        }

        /// <summary>
        /// Only raises SelectedBuildingChanged; this class stores no selection.
        /// </summary>
        public static void SelectBuilding(BuildingData buildingData)
        {
            SelectedBuildingChanged.Dispatch(buildingData);
        }
    }
}
