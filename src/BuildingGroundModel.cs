/*
 * Holds the building grids, running constructions and expansion state for the local player's farms
 * and for one other player's farm, and routes each query and change to the matching grid.
 * Own-player grids are kept per farm type. The other player has a single grid, used whatever farm
 * type is passed. Most methods pick a grid by the isMyPlayer flag and return null, false, zero or
 * -1, or do nothing, when that grid is absent. Own-player changes raise the matching events, and
 * expansion changes also drop that farm's cached expansion map. Other-player changes raise no
 * events, except ChangeBuildingState. Farm grids must exist, via CreateFarmGrid, before buildings
 * or expansions can be added to them.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using JetBrains.Annotations;

namespace PELSALIA.AoK
{
    /// <summary>
    /// 
    /// Model for the Building ground. Creates the buildings that have been built by the player.
    /// 
    /// </summary>
    public static class BuildingGroundModel
    {
        #region Fields

        /// <summary>
        /// Own-player grids keyed by farm type. An entry exists only between CreateFarmGrid and
        /// RemoveFarmGrid for that farm, and its presence is what IsFarmDefined checks for the own
        /// player.
        /// </summary>
        private static readonly Dictionary<FarmsType, BuildingGridDataStructure> OwnPlayerBuildingGrounds;

        private static BuildingGridDataStructure CurrentBuildingGrid;

        /// <summary>
        /// Single grid for whichever other player's farm is loaded. It is null when none is set up,
        /// and then every other-player call falls back to its default result.
        /// </summary>
        private static BuildingGridDataStructure OtherPlayerBuildingGrid;
        /// <summary>
        /// Cache the Expansion Grid when opening the view to be displayed faster
        /// </summary>
        private static readonly Dictionary<FarmsType, bool[,]> CachedExpansionMap;

        /// <summary>
        /// Own-player constructions, holding at most one entry per farm type and building id
        /// because AddConstructionData first removes any existing match.
        /// </summary>
        private static readonly List<ConstructionData> RunningConstructions;
        /// <summary>
        /// Other-player constructions under the same one-per-key rule. Changes to this list never
        /// raise construction events.
        /// </summary>
        private static readonly List<ConstructionData> OtherPlayerConstructionData;

        /// <summary>
        /// Expansion indices in the order GetNextUnlockableExpansion tries them for the own player,
        /// parsed once from a balancing constant in the static constructor.
        /// </summary>
        private static int[] ExpansionShowMeOrder;

        #endregion
        #region Events

        /// <summary>
        /// Receives the building, already holding its new state, and its previous state.
        /// ChangeBuildingState raises it for both players.
        /// </summary>
        public static event Action<BuildingData, BuildingState> BuildingStateChanged;
        /// <summary>
        /// Receives the building and its level before IncreaseLevel added one.
        /// </summary>
        public static event Action<BuildingData, int> BuildingLevelChanged;
        public static event Action<BuildingData> BuildingAdded;
        public static event Action<BuildingData> BuildingRemoved;
        /// <summary>
        /// Receives the moved building as returned by the grid, plus its previous rotation and
        /// position.
        /// </summary>
        public static event Action<BuildingData, bool, IntVector2> BuildingMoved;
        /// <summary>
        /// Raised once after SetNewBuildings has replaced all buildings of an own-player farm,
        /// instead of one BuildingAdded per building.
        /// </summary>
        public static event Action<FarmsType> BuildingsOverwritten;
        public static event Action<FarmsType, int> ExpansionUnlocked;
        public static event Action<FarmsType, int> ExpansionLocked;
        /// <summary>
        /// Raised once after SetNewUnlockedExpansions has replaced the unlocked set of an
        /// own-player farm.
        /// </summary>
        public static event Action<FarmsType> ExpansionsOverwritten;
        public static event Action<ConstructionData> ConstructionAdded;
        /// <summary>
        /// Carries the farm type and building id of the removed construction rather than the data
        /// object.
        /// </summary>
        public static event Action<FarmsType, int> ConstructionRemoved;

        #endregion

        #region Properties

        /// <summary>
        /// GetPlaceableSpace returns this position unchanged whenever both coordinates are zero or
        /// more. Setting either coordinate negative makes it search the grid for free space
        /// instead.
        /// </summary>
        public static IntVector2 StartPlacePosition { private get; set; }

        #endregion
        /// <summary>
        /// Creates the empty collections and parses the expansion order, so the balancing constants
        /// must be readable the first time any member of this class is touched.
        /// </summary>
        static BuildingGroundModel()
        {
            OwnPlayerBuildingGrounds = new Dictionary<FarmsType, BuildingGridDataStructure>();
            CachedExpansionMap = new Dictionary<FarmsType, bool[,]>();
            RunningConstructions = new List<ConstructionData>(3);
            OtherPlayerConstructionData = new List<ConstructionData>(3);

            FillExpansionShowMeOrder();
        }

        #region Construction

        /// <summary>
        /// Splits the comma-separated balancing string and keeps each entry at its position. An
        /// entry that fails to parse stays 0, so "4,x,7" yields [4, 0, 7], and that 0 is later
        /// tried as expansion 0.
        /// </summary>
        private static void FillExpansionShowMeOrder()
        {
            var strings = BalancingDataService.Constants.expansionRecommendedSortOrderMainCastle.Split(',');
            var count = strings.Length;

            ExpansionShowMeOrder = new int[count];
            for (int i = 0; i < count; i++)
            {
                int index;
                if (int.TryParse(strings[i], out index))
                {
                    ExpansionShowMeOrder[i] = index;
                }
            }
        }

        /// <summary>
        /// Searches the chosen player's list linearly for the entry matching both farm type and
        /// building id, and returns null when none matches.
        /// </summary>
        [CanBeNull]
        public static ConstructionData GetConstructionData(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            if (isMyPlayer)
            {
                foreach (var constructionData in RunningConstructions)
                {
                    if (constructionData.FarmType == farmType && constructionData.BuildingId == buildingId)
                    {
                        return constructionData;
                    }
                }
            }
            else
            {
                foreach (var constructionData in OtherPlayerConstructionData)
                {
                    if (constructionData.FarmType == farmType && constructionData.BuildingId == buildingId)
                    {
                        return constructionData;
                    }
                }
            }
            
            return null;
        }

        public static void AddConstructionData(ConstructionData constructionData)
        {
            // Drops any entry with the same player, farm and building first, so re-adding replaces
            // instead of duplicating. For the own player this raises ConstructionRemoved before
            // ConstructionAdded when an old entry existed.
            RemoveConstructionData(constructionData.IsMyPlayer, constructionData.FarmType, constructionData.BuildingId);

            if (constructionData.IsMyPlayer)
            {
                RunningConstructions.Add(constructionData);
                // Only own-player constructions are announced.
                ConstructionAdded.Dispatch(constructionData);
            }
            else
            {
                OtherPlayerConstructionData.Add(constructionData);
            }
        }

        /// <summary>
        /// Finds the entry via GetConstructionData and removes that same object from the chosen
        /// player's list. It does nothing when no entry matches.
        /// </summary>
        public static void RemoveConstructionData(bool isMyPlayer, FarmsType farmType, int uniqueBuildingId)
        {
            var constructionData = GetConstructionData(isMyPlayer, farmType, uniqueBuildingId);
            if (constructionData != null)
            {
                (isMyPlayer ? RunningConstructions : OtherPlayerConstructionData).Remove(constructionData);

                if (isMyPlayer)
                {
                    // Fires only for the own player and only when an entry was actually removed.
                    ConstructionRemoved.Dispatch(constructionData.FarmType, constructionData.BuildingId);
                }
            }
        }

        /// <summary>
        /// Empties one player's construction list by passing each entry through
        /// RemoveConstructionData, so the own player gets one ConstructionRemoved per entry.
        /// </summary>
        public static void RemovePlayerConstructionData(bool isMyPlayer)
        {
            if (isMyPlayer)
            {
                // Runs backwards because each call shrinks the list being iterated. A forward
                // index would skip the entry that slides into the removed slot.
                for (int i = RunningConstructions.Count - 1; i >= 0; i--)
                {
                    RemoveConstructionData(true, RunningConstructions[i].FarmType, RunningConstructions[i].BuildingId);
                }
            }
            else
            {
                for (int i = OtherPlayerConstructionData.Count - 1; i >= 0; i--)
                {
                    RemoveConstructionData(false, OtherPlayerConstructionData[i].FarmType, OtherPlayerConstructionData[i].BuildingId);
                }
            }
        }

        #endregion Construction

        #region Grid

        /// <summary>
        /// Builds a fresh grid from the setup params. For the own player it replaces any existing
        /// grid of that farm. For the other player it replaces the single grid whatever farmType
        /// is. The replaced grid and its buildings are no longer reachable through this class, and
        /// no event is raised.
        /// </summary>
        public static void CreateFarmGrid(bool isMyPlayer, FarmsType farmType, BuildingGroundSetupParams setup)
        {
            if (isMyPlayer)
            {
                if (OwnPlayerBuildingGrounds.ContainsKey(farmType))
                {
                    OwnPlayerBuildingGrounds[farmType] = new BuildingGridDataStructure(setup);
                }
                else
                {
                    OwnPlayerBuildingGrounds.Add(farmType, new BuildingGridDataStructure(setup));
                }
            }
            else
            {
                OtherPlayerBuildingGrid = new BuildingGridDataStructure(setup);
            }
        }

        /// <summary>
        /// Removing a farm that was never created is a no-op, because Dictionary.Remove then just
        /// returns false.
        /// </summary>
        public static void RemoveFarmGrid(bool isMyPlayer, FarmsType farmType)
        {
            if (isMyPlayer)
            {
                OwnPlayerBuildingGrounds.Remove(farmType);
            }
            else
            {
                // The other player's grid is dropped whatever farmType is passed.
                OtherPlayerBuildingGrid = null;
            }
        }

        /// <summary>
        /// For the other player only the presence of the single grid counts, and farmType is
        /// ignored.
        /// </summary>
        private static bool IsFarmDefined(bool isMyPlayer, FarmsType farmType)
        {
            return isMyPlayer ? OwnPlayerBuildingGrounds.ContainsKey(farmType) : OtherPlayerBuildingGrid != null;
        }

        #endregion

        #region BuildingGround

        /// <summary>
        /// Collects the buildings of every own-player farm into one new list, with each grid
        /// appending into the shared list. The other player is not included, and the list is empty
        /// when no farm exists.
        /// </summary>
        public static IList<BuildingData> GetAllPlayerBuildings()
        {
            var allBuildings = new List<BuildingData>();

            foreach (var grid in OwnPlayerBuildingGrounds.Values)
            {
                grid.GetAllBuildings(allBuildings);
            }

            return allBuildings;
        }

        /// <summary>
        /// Returns all Buildings that are placed
        /// </summary>
        public static BuildingData[] GetAllBuildings(bool isMyPlayer, FarmsType farmType)
        {
            // Returns null, not an empty array, when the requested grid is missing.
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (!OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return null;
                }

                return grid.GetAllBuildings();
            }
            else
            {
                return OtherPlayerBuildingGrid == null ? null : OtherPlayerBuildingGrid.GetAllBuildings();
            }
        }

        /// <summary>
        /// Each path returns a new list the caller may change. A missing own-player farm logs a
        /// warning and yields an empty list, while a missing other-player grid yields an empty list
        /// without logging.
        /// </summary>
        public static List<BuildingData> GetBuildingsByShopCategory(bool isMyPlayer, FarmsType farmType, shopCategoryType category)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (!OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    GGLog.LogWarning(string.Format("There is no farm with id {0} setup. So no building.", farmType), LogMessageType.Building);
                    return new List<BuildingData>();
                }

                // Copies the grid's category list, so adding or removing entries here leaves the
                // grid's own collection untouched.
                return new List<BuildingData>(grid.GetListForShopcategory(category));
            }
            else
            {
                return OtherPlayerBuildingGrid != null ? new List<BuildingData>(OtherPlayerBuildingGrid.GetListForShopcategory(category)) : new List<BuildingData>();
            }
        }

        [CanBeNull]
        public static BuildingData GetBuilding(bool isMyPlayer, FarmsType farmType, int uniqueBuildingId)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (!OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return null;
                }

                return grid.GetBuilding(uniqueBuildingId);
            }
            else
            {
                return OtherPlayerBuildingGrid == null ? null : OtherPlayerBuildingGrid.GetBuilding(uniqueBuildingId);
            }
        }

        /// <summary>
        /// Returns null when the grid is missing, unlike GetBuildingsByShopCategory, which returns
        /// an empty list.
        /// </summary>
        public static List<BuildingData> GetBuildings(bool isMyPlayer, FarmsType farmType, int buildingTypeId)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return grid.GetBuildings(buildingTypeId);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                return OtherPlayerBuildingGrid.GetBuildings(buildingTypeId);
            }

            return null;
        }

        /// <summary>
        /// Get the amount of buildings with a specified Id on a farm
        /// </summary>
        public static int GetBuildingAmount(bool isMyPlayer, FarmsType farmType, int buildingTypeId)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return grid.GetBuildingAmount(buildingTypeId);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                return OtherPlayerBuildingGrid.GetBuildingAmount(buildingTypeId);
            }

            return 0;
        }

        /// <summary>
        /// Looks up the building and writes the new state straight into it. A missing building, or
        /// a state equal to the current one, only logs a warning and raises nothing. Unlike most
        /// changes here, the event fires for the other player too.
        /// </summary>
        public static void ChangeBuildingState(bool isMyPlayer, FarmsType farmType, int buildingId, BuildingState state)
        {
            var building = GetBuilding(isMyPlayer, farmType, buildingId);

            if (building == null)
            {
                GGLog.LogWarning(string.Format("We're trying to change the state of a building, that doesn't exist! FarmID: {0}; BuildingID: {1}", farmType, buildingId), LogMessageType.GamePlay);
                return;
            }

            if (building.BuildingState == state)
            {
                GGLog.LogWarning(string.Format("State didn't change for the specified building! FarmID: {0}; BuildingID: {1}; State: {2}", farmType, buildingId, state), LogMessageType.GamePlay);
                return;
            }

            // The previous state is kept so listeners receive it alongside the already updated
            // building.
            var oldState = building.BuildingState;
            building.BuildingState = state;
            BuildingStateChanged.Dispatch(building, oldState);
        }

        /// <summary>
        /// Picks the grid from data.IsMyPlayer and data.FarmType. BuildingAdded fires only when the
        /// own-player grid accepts the building. Data for a farm without a grid is dropped without
        /// notice.
        /// </summary>
        public static void Add(BuildingData data)
        {
            if (data.IsMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(data.FarmType, out grid))
                {
                    if (grid.Add(data))
                    {
                        BuildingAdded.Dispatch(data);
                    }
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                OtherPlayerBuildingGrid.Add(data);
            }
        }

        /// <summary>
        /// Clears the grid and re-adds every building in list order, ignoring the result of each
        /// add. The own player then gets one BuildingsOverwritten, even for an empty list or when
        /// some adds were refused.
        /// </summary>
        public static void SetNewBuildings(bool isMyPlayer, FarmsType farmType, IList<BuildingData> buildings)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    // The reset comes first so the new list replaces the old buildings instead of
                    // being added to them.
                    grid.ResetGrid();

                    for (int i = 0; i < buildings.Count; i++)
                    {
                        grid.Add(buildings[i]);
                    }

                    BuildingsOverwritten.Dispatch(farmType);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                OtherPlayerBuildingGrid.ResetGrid();

                for (int i = 0; i < buildings.Count; i++)
                {
                    OtherPlayerBuildingGrid.Add(buildings[i]);
                }
            }
        }

        /// <summary>
        /// Remove building from the FarmYard
        /// </summary>
        public static void RemoveBuilding(bool isMyPlayer, FarmsType farmType, BuildingData building)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    // Removal uses the BuildingId of the passed object, and BuildingRemoved
                    // carries that same object only when the grid reports success.
                    bool removeSuccessful = grid.Remove(building.BuildingId);

                    if (removeSuccessful)
                    {
                        BuildingRemoved.Dispatch(building);
                    }
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                OtherPlayerBuildingGrid.Remove(building.BuildingId);
            }
        }

        /// <summary>
        /// Change the position of the Building.
        /// </summary>
        public static void Move(bool isMyPlayer, FarmsType farmType, int buildingId, bool isRotated, IntVector2 position, out bool oldIsRotated, out IntVector2 oldPosition)
        {
            // When the grid's Move succeeds, it fills the out values and the method returns early.
            // For the own player it also raises the event with the grid's building data and the
            // previous rotation and position.
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    BuildingData newData;
                    if (grid.Move(buildingId, isRotated, position, out newData, out oldIsRotated, out oldPosition))
                    {
                        BuildingMoved.Dispatch(newData, oldIsRotated, oldPosition);
                        return;
                    }
                }
            }
            else
            {
                BuildingData newData;
                if (OtherPlayerBuildingGrid != null && OtherPlayerBuildingGrid.Move(buildingId, isRotated, position, out newData, out oldIsRotated, out oldPosition))
                {
                    return;
                }
            }

            // Reached when the grid is missing or the move failed. The out parameters must still
            // be assigned, so they get false and the default vector.
            oldIsRotated = false;
            oldPosition = default(IntVector2);
        }

        /// <summary>
        /// Increase the level of Building by 1
        /// </summary>
        public static void IncreaseLevel(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            // After raising the level by one, reads the balancing stage for the new level and
            // replaces the building's recipes, visual level and happiness with it. For example,
            // level 2 becomes 3, and stage 3's recipe list and happiness overwrite the old values.
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    var building = grid.GetBuilding(buildingId);
                    var oldLevel = building.Level;
                    building.Level += 1;

                    var stageType = BalancingDataModel.GetBalancingData<buildingType>(building.XmlId).GetStageType(building.Level);
                    building.AvailableRecipes = BuildingBuilder.ParseRecipes(stageType.recipeIDs);
                    // Uses the explicit visual level when the stage marks it as specified,
                    // otherwise the stage's own level number.
                    building.VisualLevel = stageType.visualLevelSpecified ? stageType.visualLevel : stageType.level;
                    building.Happiness = stageType.happiness;

                    // Listeners receive the level from before the increase.
                    BuildingLevelChanged.Dispatch(building, oldLevel);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                var building = OtherPlayerBuildingGrid.GetBuilding(buildingId);
                var oldLevel = building.Level;
                building.Level += 1;

                var stageType = BalancingDataModel.GetBalancingData<buildingType>(building.XmlId).GetStageType(building.Level);
                building.AvailableRecipes = BuildingBuilder.ParseRecipes(stageType.recipeIDs);
                building.VisualLevel = stageType.visualLevelSpecified ? stageType.visualLevel : stageType.level;
                building.Happiness = stageType.happiness;
            }
        }

        #endregion BuildingGround

        #region Placement

        /// <summary>
        /// Starts with position set to StartPlacePosition. If both of its coordinates are
        /// non-negative, the method returns true with that position unrotated and skips the grid
        /// search. Otherwise GetFreeSpace overwrites position and rotation and decides the result.
        /// For example, (-1, -1) makes every call search, while (5, 3) makes every call return (5,
        /// 3) whatever the size.
        /// </summary>
        public static bool GetPlaceableSpace(bool isMyPlayer, FarmsType farmType, IntVector2 size, out IntVector2 position, out bool rotated)
        {
            position = StartPlacePosition;

            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    rotated = false;
                    // The short-circuit || keeps GetFreeSpace from running when the start position
                    // is usable, so position keeps the start value.
                    return (position.x >= 0 && position.y >= 0) || grid.GetFreeSpace(size, out position, out rotated);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                rotated = false;
                return (position.x >= 0 && position.y >= 0) || OtherPlayerBuildingGrid.GetFreeSpace(size, out position, out rotated);
            }

            // With no grid the result is false, and position is left at StartPlacePosition.
            rotated = false;
            return false;
        }

        /// <summary>
        /// Returns if a building can be placed at the specified position with the specified size
        /// </summary>
        public static bool IsPlaceableSpace(bool isMyPlayer, FarmsType farmType, IntVector2 position, IntVector2 size, int buildingId = -1)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return grid.IsSpaceFree(position, size, buildingId);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            { 
                return OtherPlayerBuildingGrid.IsSpaceFree(position, size, buildingId);
            }

            return false;
        }

        #endregion Placement

        #region Expansions

        /// <summary>
        /// Returns the building of a construction currently running on a specific farm.
        /// </summary>
        [CanBeNull]
        public static BuildingData GetConstructionBuilding(bool isMyPlayer, FarmsType farmType)
        {
            // Only entries with remaining time above zero count, so a listed construction whose
            // time has run out is skipped. The first matching entry of the farm is resolved to its
            // building, which is null when the grid does not hold it.
            if (isMyPlayer)
            {
                for (int i = 0; i < RunningConstructions.Count; i++)
                {
                    var oc = RunningConstructions[i];

                    if (oc.FarmType == farmType && oc.RemainingTime.RemainingTime > 0f)
                    {
                        return GetBuilding(true, oc.FarmType, oc.BuildingId);
                    }
                }
            }
            else
            {
                for (int i = 0; i < OtherPlayerConstructionData.Count; i++)
                {
                    var oc = OtherPlayerConstructionData[i];
                    if (oc.FarmType == farmType && oc.RemainingTime.RemainingTime > 0f)
                    {
                        return GetBuilding(false, oc.FarmType, oc.BuildingId);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same test as GetConstructionBuilding but only reports whether any entry
        /// matches, without resolving the building.
        /// </summary>
        public static bool IsConstructionRunning(bool isMyPlayer, FarmsType farmType)
        {
            if (isMyPlayer)
            {
                for (int i = 0; i < RunningConstructions.Count; i++)
                {
                    var oc = RunningConstructions[i];
                    if (oc.FarmType == farmType && oc.RemainingTime.RemainingTime > 0f)
                    {
                        return true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < OtherPlayerConstructionData.Count; i++)
                {
                    var oc = OtherPlayerConstructionData[i];
                    if (oc.FarmType == farmType && oc.RemainingTime.RemainingTime > 0f)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For the own player, the farm's cached map is dropped and ExpansionUnlocked raised only
        /// when the grid reports a successful unlock. An unlock the grid refuses changes nothing
        /// here.
        /// </summary>
        public static void UnlockExpansion(bool isMyPlayer, FarmsType farmType, int expansionIndex)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (!OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return;
                }

                bool success = grid.UnlockExpansion(expansionIndex);

                if (success)
                {
                    if (CachedExpansionMap.ContainsKey(farmType))
                    {
                        CachedExpansionMap.Remove(farmType);
                    }

                    ExpansionUnlocked.Dispatch(farmType, expansionIndex);
                }
                    
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                OtherPlayerBuildingGrid.UnlockExpansion(expansionIndex);
            }
        }
        
        /// <summary>
        /// Replaces the unlocked set by locking everything, then unlocking each listed index in
        /// list order while ignoring each result. The own player then gets its cache cleared and
        /// one ExpansionsOverwritten event, even for an empty list.
        /// </summary>
        public static void SetNewUnlockedExpansions(bool isMyPlayer, FarmsType farmType, IList<int> expansionIndex)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    grid.LockAllExpansions();
                    for (int i = 0; i < expansionIndex.Count; i++)
                    {
                        grid.UnlockExpansion(expansionIndex[i]);
                    }
                    if (CachedExpansionMap.ContainsKey(farmType))
                    {
                        CachedExpansionMap.Remove(farmType);
                    }
                    ExpansionsOverwritten.Dispatch(farmType);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                OtherPlayerBuildingGrid.LockAllExpansions();
                for (int i = 0; i < expansionIndex.Count; i++)
                {
                    OtherPlayerBuildingGrid.UnlockExpansion(expansionIndex[i]);
                }
            }
        }

        /// <summary>
        /// Locks the specified expansion
        /// </summary>
        public static void LockExpansion(bool isMyPlayer, FarmsType farmType, int expansionIndex)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    // Mirrors UnlockExpansion: the cache is dropped and the event raised only when
                    // the grid reports success.
                    bool success = grid.LockExpansion(expansionIndex);

                    if (success)
                    {
                        if(CachedExpansionMap.ContainsKey(farmType)) 
                        {
                            CachedExpansionMap.Remove(farmType);
                        }
                        ExpansionLocked.Dispatch(farmType, expansionIndex);
                    }

                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                OtherPlayerBuildingGrid.LockExpansion(expansionIndex);
            }
        }

        public static bool IsExpansionUnlocked(bool isMyPlayer, FarmsType farmType, int expansionIndex)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return grid.IsExpansionUnlocked(expansionIndex);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                return OtherPlayerBuildingGrid.IsExpansionUnlocked(expansionIndex);
            }

            // Also false when the farm has no grid, so callers cannot tell a missing farm from a
            // locked expansion.
            return false;
        }

        /// <summary>
        /// True if the Expansion can be unlocked on the grid of the specified farm
        /// </summary>
        public static bool IsExpansionUnlockable(int expansionIndex, bool isMyPlayer, FarmsType farmType)
        {
            // The expansion index comes first in this signature, unlike IsExpansionUnlocked and
            // LockExpansion.
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return grid.IsExpansionUnlockable(expansionIndex);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                return OtherPlayerBuildingGrid.IsExpansionUnlockable(expansionIndex);
            }

            return false;
        }

        /// <summary>
        /// Returns the amount of already unlocked expansions
        /// </summary>
        public static int UnlockedExpansionsCount(bool isMyPlayer, FarmsType farmType)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return grid.UnlockedExpansionsCount();
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                return OtherPlayerBuildingGrid.UnlockedExpansionsCount();
            }

            return 0;
        }

        /// <summary>
        /// Gets the indices of neighbor expansions of the specified expansion index
        /// </summary>
        public static int[] GetExpansionNeighbours(int expansionIndex, bool isMyPlayer, FarmsType farmType)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return grid.GetExpansionNeighbours(expansionIndex);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                return OtherPlayerBuildingGrid.GetExpansionNeighbours(expansionIndex);
            }

            // Returns null rather than an empty array when there is no grid.
            return null;
        }

        public static IntVector2 GetClosestPointInUnlockedExpansion(bool isMyPlayer, FarmsType farmType, int tileX, int tileY, int extentX, int extentY)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return grid.GetClosestPointInUnlockedExpansion(tileX, tileY, extentX, extentY);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                return OtherPlayerBuildingGrid.GetClosestPointInUnlockedExpansion(tileX, tileY, extentX, extentY);
            }
            // With no grid the zero vector is returned, which looks the same as a real result at
            // the origin.
            return IntVector2.zero;
        }

        /// <summary>
        /// Own-player maps are cached per farm and reused until an expansion lock, unlock or
        /// overwrite removes the entry. While an entry exists, sizeX and sizeY of later calls are
        /// ignored, so a cached map keeps the size it was built with. Other-player maps are rebuilt
        /// on every call.
        /// </summary>
        public static bool[,] GenerateExpansionsMap(bool isMyPlayer, FarmsType farmType, int sizeX, int sizeY)
        {
            if (isMyPlayer)
            {
                bool[,] map;
                if (CachedExpansionMap.TryGetValue(farmType, out map))
                {
                    return map;
                }

                // The key is reserved with null before the grid lookup. A farm without a grid
                // therefore leaves a null entry, and later calls return that null directly from
                // the cache.
                CachedExpansionMap.Add(farmType, null);

                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    // The assignment expression stores the new map in the cache and returns it in
                    // one step.
                    return CachedExpansionMap[farmType] = InternalCreateExpansionMap(grid, sizeX, sizeY);
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                return InternalCreateExpansionMap(OtherPlayerBuildingGrid, sizeX, sizeY);
            }

            return null;
        }

        /// <summary>
        /// Creates the Boolean Grid of the BuildingGrid
        /// </summary>
        private static bool[,] InternalCreateExpansionMap(BuildingGridDataStructure grid, int sizeX, int sizeY)
        {
            // Each cell is true when the expansion that the grid maps that index position to is
            // unlocked. For example, sizeX 4 and sizeY 3 give 12 lookups.
            bool[,] retVal = new bool[sizeX, sizeY];

            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    retVal[x, y] = grid.IsExpansionUnlocked(grid.GetExpansionIndexFromIndexPosition(x, y));
                }
            }

            return retVal;
        }

        public static bool HasUnlockableExpansions(bool isMyPlayer, FarmsType farmType)
        {
            // Returns false early for a missing farm, so the branches below only run for a grid
            // that exists.
            if (!IsFarmDefined(isMyPlayer, farmType))
            {
                return false;
            }

            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    return grid.HasUnlockableExpansions();
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                return OtherPlayerBuildingGrid.HasUnlockableExpansions();
            }

            return false;
        }

        /// <summary>
        /// Examines only the own player's main farm. It collects indices that are locked and
        /// currently unlockable, walking from the highest index down, so the list comes out in
        /// descending order. The list is empty when the main farm has no grid.
        /// </summary>
        public static List<int> GetUnlockableExpansions()
        {
            List<int> retVal = new List<int>();
            BuildingGridDataStructure grid;
            if (OwnPlayerBuildingGrounds.TryGetValue(FarmsType.MainFarm, out grid))
            {
                int expansionCount = grid.GetMaxExpansionsCount();
                for (int i = expansionCount - 1; i >= 0; i--)
                {
                    if (!grid.IsExpansionUnlocked(i) && grid.IsExpansionUnlockable(i))
                    {
                        retVal.Add(i);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// For the own player, returns the first index in the balancing-defined order that is
        /// locked and unlockable, so indices absent from that order are never returned. For the
        /// other player, returns the highest such index. Returns -1 when nothing qualifies or no
        /// grid exists.
        /// </summary>
        public static int GetNextUnlockableExpansion(bool isMyPlayer, FarmsType farmType)
        {
            if (isMyPlayer)
            {
                BuildingGridDataStructure grid;
                if (OwnPlayerBuildingGrounds.TryGetValue(farmType, out grid))
                {
                    for (int i = 0; i < ExpansionShowMeOrder.Length; i++)
                    {
                        int index = ExpansionShowMeOrder[i];
                        if (!grid.IsExpansionUnlocked(index) && grid.IsExpansionUnlockable(index))
                        {
                            return index;
                        }
                    }
                }
            }
            else if (OtherPlayerBuildingGrid != null)
            {
                int expansionCount = OtherPlayerBuildingGrid.GetMaxExpansionsCount();
                for (int i = expansionCount - 1; i >= 0; i--)
                {
                    if (!OtherPlayerBuildingGrid.IsExpansionUnlocked(i) && OtherPlayerBuildingGrid.IsExpansionUnlockable(i))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        public static IntVector2 GetExpansionPosition(bool isMyPlayer, FarmsType farmType, int expansionId)
        {
            // IsFarmDefined is checked first so the dictionary indexer below cannot throw for a
            // missing farm. With no farm the zero vector comes back.
            if (!IsFarmDefined(isMyPlayer, farmType))
            {
                return IntVector2.zero;
            }

            var grid = isMyPlayer ? OwnPlayerBuildingGrounds[farmType] : OtherPlayerBuildingGrid;
            return grid.GetExpansionGridPosition(expansionId);
        }

        #endregion Expansions
    }
}
