/*
 * Spawns walking citizens on the current farm and keeps the pathfinding grid they walk on in step
 * with buildings and expansions. OnEnable subscribes to building, expansion, farm, settings and UI
 * events and builds the grid; each event edits walkable cells, the residential and non-residential
 * spawn point lists and their shuffle bags, then, depending on the event, refreshes the citizen
 * cap and has live citizens recalculate their paths. Update advances each citizen and, once per
 * spawnInterval, starts a new one whose route runs from a residential point through two or three
 * non-residential points to another residential point. Finished citizens are despawned and kept in
 * per-skin stacks for reuse; OnDisable destroys both live and pooled citizens.
 */
using DG.Tweening;
using EpPathFinding.cs;
using PELSALIA.AoK.Generated.Balancing;
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace PELSALIA.AoK
{
    public sealed class CitizenController : MonoBehaviour
    {
        /// <summary>
        /// Seconds between spawn attempts; Update accumulates frame time and tries one spawn each
        /// time the total reaches this value.
        /// </summary>
        [SerializeField]
        private float spawnInterval;
        /// <summary>
        /// Lower bound for allowedCitizen; OverwriteMinCitizen can raise or lower it at runtime.
        /// </summary>
        [SerializeField]
        private float minCitizen;
        /// <summary>
        /// Upper bound for allowedCitizen, applied after minCitizen, so it wins if set below
        /// minCitizen in the inspector; OverwriteMinCitizen lifts it to at least the new minimum.
        /// </summary>
        [SerializeField]
        private float totalMaxCitizen;
        /// <summary>
        /// Range from which each new citizen gets a random walking time passed to Citizen.Spawn;
        /// the slider keeps both ends between 0.1 and 2.
        /// </summary>
        [SerializeField]
        [MinMaxSlider(0.1F, 2, false)]
        private Vector2 _walkingTimeRange = new(0.3f, 0.7f);
        /// <summary>
        /// Skin names drawn through _skinsShuffleBag; each name also keys a pool in _citizenPools.
        /// </summary>
        [SerializeField]
        private string[] skins;
        [SerializeField]
        private float GizmosSize = 0.5F; // Adjust gizmo size as needed

        /// <summary>
        /// Walkability grid sized to the current farm and indexed relative to the farm origin, so
        /// building and expansion positions have OriginX and OriginY subtracted before use.
        /// </summary>
        private BaseGrid searchGrid;
        /// <summary>
        /// Pathfinding parameters shared by every citizen; rebuilt in GenerateGrid and handed to
        /// Spawn and Recalculate so citizens search the current grid.
        /// </summary>
        private JumpPointParam jumpPointParam;
        private readonly CitizenSpawnPointDefinition spawnPointDefinition = Configurations.CitizenSpawnPointDefinition;

        #region Actions
        /// <summary>
        /// Idle citizens waiting for reuse, one stack per skin name; filled in OnCitizenCompleted
        /// and drained in SpawnNewCitizen.
        /// </summary>
        private readonly Dictionary<string, Stack<Citizen>> _citizenPools = new(1);
        /// <summary>
        /// Citizens currently walking; only these are updated, repathed and returned to a pool.
        /// </summary>
        private readonly List<Citizen> _spawnedCitizen = new();

        /// <summary>
        /// Spawn points in search-grid coordinates, one per building with a residential definition;
        /// each route starts and ends on one of them, and their count drives allowedCitizen.
        /// </summary>
        private readonly List<GridPos> _residentialSpawnPoints = new();
        /// <summary>
        /// Spawn points of all other buildings whose point lands at non-negative indices; routes
        /// visit two or three of them between the residential ends.
        /// </summary>
        private readonly List<GridPos> _nonResidentialSpawnPoints = new();
        /// <summary>
        /// Current cap on walking citizens, recomputed by CalculateAllowedCitizen.
        /// </summary>
        private int allowedCitizen;
        /// <summary>
        /// Seconds accumulated since the last spawn attempt.
        /// </summary>
        private float passedTime;

        /// <summary>
        /// Mirrors UIService.FullScreenDialogVisible; while true, Update neither moves nor spawns
        /// citizens.
        /// </summary>
        private bool fullScreenActive;
        #endregion Actions

        #region Core

        private void OnEnable()
        {
            // The skin bag is built before anything else so SpawnNewCitizen always has one to draw
            // from.
            _skinsShuffleBag = new ShuffleBag<string>(skins.Length, Time.frameCount);
            for (int i = 0; i < skins.Length; ++i)
            {
                _skinsShuffleBag.Add(skins[i]);
            }

            SceneInfoService.Register(this);
            BuildingService.BuildingAdded += OnBuildingAdded;
            BuildingService.BuildingRemoved += OnBuildingRemoved;
            BuildingService.BuildingsOverwritten += OnBuildingOverwritten;
            BuildingService.PositionChanged += OnBuildingMoved;
            ExpansionService.ExpansionUnlocked += OnExpansionUnlocked;
            ExpansionService.ExpansionLocked += OnExpansionLocked;
            ExpansionService.ExpansionsOverwritten += OnExpansionOverwritten;
            FarmService.CurrentFarmSwitched += OnFarmSwitched;
            SettingsService.SettingChanged += OnSettingChanged;
            UIService.FullScreenVisibleChanged += OnFullScreenVisibleChanged;
            // Current states are read here directly because the events only report later changes.
            fullScreenActive = UIService.FullScreenDialogVisible;


            animationsActivated = SettingsService.GetSetting(GameSettings.SettingsAnimations);
            // Runs after the subscriptions so the grid, spawn points, cap and jumpPointParam exist
            // before the first Update.
            GenerateGrid();
        }

        /// <summary>
        /// Undoes each subscription made in OnEnable, then destroys walking and pooled citizens, so
        /// a later OnEnable starts with empty pools and a freshly built grid.
        /// </summary>
        private void OnDisable()
        {
            SceneInfoService.Remove<CitizenController>();
            BuildingService.BuildingAdded -= OnBuildingAdded;
            BuildingService.BuildingRemoved -= OnBuildingRemoved;
            BuildingService.BuildingsOverwritten -= OnBuildingOverwritten;
            BuildingService.PositionChanged -= OnBuildingMoved;
            UIService.FullScreenVisibleChanged -= OnFullScreenVisibleChanged;
            ExpansionService.ExpansionUnlocked -= OnExpansionUnlocked;
            ExpansionService.ExpansionLocked -= OnExpansionLocked;
            ExpansionService.ExpansionsOverwritten -= OnExpansionOverwritten;
            FarmService.CurrentFarmSwitched -= OnFarmSwitched;
            SettingsService.SettingChanged -= OnSettingChanged;

            jumpPointParam = null;
            searchGrid = null;
            DestroySpawnedCitizens();
            foreach (Stack<Citizen> citizenPool in _citizenPools.Values)
            {
                while (citizenPool.Count > 0)
                {
                    citizenPool.Pop().Destroy();
                }
            }
            _citizenPools.Clear();
        }

        /// <summary>
        /// Destroys citizens without pooling them; used when animations are switched off, when the
        /// farm or its expansions are replaced, and on disable.
        /// </summary>
        private void DestroySpawnedCitizens()
        {
            for (int i = 0; i < _spawnedCitizen.Count; ++i)
            {
                _spawnedCitizen[i].Destroy();
            }
            _spawnedCitizen.Clear();
        }

        /// <summary>
        /// Rebuilds everything derived from the current farm. Expansion cells are written first and
        /// building interiors are closed over them afterwards, so a building lying inside an
        /// expansion block stays blocked.
        /// </summary>
        private void GenerateGrid()
        {
            FarmData farmData = FarmService.CurrentFarm;
            searchGrid = new StaticGrid(farmData.SizeX, farmData.SizeY);

            expansionMap = ExpansionService.GenerateExpansionsMap(farmData.IsMyPlayer, farmData.FarmType, FarmService.CurrentFarm.ExpansionX, FarmService.CurrentFarm.ExpansionY);
            for (int i = 0; i < expansionMap.GetLength(0); i++)
            {
                for (int j = 0; j < expansionMap.GetLength(1); j++)
                {
                    bool isblocked = expansionMap[i, j];
                    int width = FarmService.CurrentFarm.ExpansionSizeX;
                    int height = FarmService.CurrentFarm.ExpansionSizeY;
                    // The map entry is written as the cells' walkable value (see
                    // UpdateSearchGrid); with 10 by 10 expansions, entry [2, 1] covers x 20 to 29
                    // and y 10 to 19.
                    UpdateSearchGrid(i * width, j * height, width, height, isblocked);
                }
            }

            _residentialSpawnPoints.Clear();
            _nonResidentialSpawnPoints.Clear();
            var buildings = BuildingService.GetAllBuildings(farmData.IsMyPlayer, farmData.FarmType);
            foreach (BuildingData buildingData in buildings)
            {
                IntVector2 gridPos = buildingData.GridPosition;
                int xExtent = buildingData.IsRotated ? buildingData.YExtent : buildingData.XExtent;
                int yExtent = buildingData.IsRotated ? buildingData.XExtent : buildingData.YExtent;
                // Only offsets from 1 up to the extent minus one are closed, leaving the
                // building's first row and column walkable; a 3 by 2 building at (10, 5) with
                // origin (0, 0) closes x 11 to 12 at y 6 only. Rotation swaps the extents first.
                for (int i = 1; i < xExtent; ++i) // Skip first row
                {
                    for (int j = 1; j < yExtent; ++j) // Skip first column
                    {
                        searchGrid.SetWalkableAt(gridPos.x + i - FarmService.CurrentFarm.OriginX, gridPos.y + j - FarmService.CurrentFarm.OriginY, false);
                    }
                }
                // Points are collected here, but the shuffle bags are built only after the loop,
                // once every building is in.
                AddSpawnPoint(buildingData, gridPos, buildingData.IsRotated);
            }
            UpdateShuffleBags();
            CalculateAllowedCitizen();
            // Created after the grid is final, with start and end both at (0, 0); each citizen
            // receives this shared object through Spawn or Recalculate.
            jumpPointParam = new JumpPointParam(searchGrid, new GridPos(0, 0), new GridPos(0, 0), false, false, false);
        }

        /// <summary>
        /// Must follow any change to the spawn point lists, because each bag is filled once from
        /// its list and does not follow later list changes.
        /// </summary>
        private void UpdateShuffleBags()
        {
            _residentialSpawnPointsShuffleBag = GetSpawnPointsShuffleBag(_residentialSpawnPoints);
            _nonResidentialSpawnPointsShuffleBag = GetSpawnPointsShuffleBag(_nonResidentialSpawnPoints);
        }

        /// <summary>
        /// The flag goes straight into SetWalkableAt as the walkable value, so true opens the
        /// rectangle and false closes it; buildings pass false to block and true to reopen,
        /// unlocked expansions pass true. Coordinates are search-grid indices already shifted by
        /// the farm origin.
        /// </summary>
        private void UpdateSearchGrid(int posX, int posY, int width, int height, bool isBlocked)
        {
            for (int i = 0; i < width; ++i)
            {
                for (int j = 0; j < height; ++j)
                {
                    searchGrid.SetWalkableAt(posX + i, posY + j, isBlocked);
                }
            }
        }
        #endregion Core

        #region Services
        /// <summary>
        /// Switching animations off removes walking citizens at once; the flag is then re-read from
        /// SettingsService rather than taken from value. Switching them on only lets Update run
        /// again, which spawns citizens over time.
        /// </summary>
        private void OnSettingChanged(GameSettings setting, bool value)
        {
            if (setting == GameSettings.SettingsAnimations)
            {
                if (!value)
                {
                    DestroySpawnedCitizens();
                }
                animationsActivated = SettingsService.GetSetting(GameSettings.SettingsAnimations);
            }
        }

        private void OnFullScreenVisibleChanged(bool isFullScreenVisible)
        {
            fullScreenActive = isFullScreenVisible;
        }

        /// <summary>
        /// Ignores buildings of other farm types. The closed rectangle matches GenerateGrid: a 4 by
        /// 3 building at (12, 7) with origin (2, 2) calls UpdateSearchGrid(11, 6, 3, 2, false),
        /// closing x 11 to 13 and y 6 to 7. Spawn points and bags update first, then the cap, then
        /// live citizens repath on the changed grid.
        /// </summary>
        private void OnBuildingAdded(BuildingData building)
        {
            if (FarmService.CurrentFarmType != building.FarmType)
            {
                return;
            }

            IntVector2 gridPos = building.GridPosition;
            int xExtent = building.IsRotated ? building.YExtent : building.XExtent;
            int yExtent = building.IsRotated ? building.XExtent : building.YExtent;
            AddSpawnPoint(building, gridPos, building.IsRotated);
            UpdateShuffleBags();
            UpdateSearchGrid(gridPos.x + 1 - FarmService.CurrentFarm.OriginX, gridPos.y + 1 - FarmService.CurrentFarm.OriginY, xExtent - 1, yExtent - 1, false);
            CalculateAllowedCitizen();
            RecalculatePaths();
        }
        /// <summary>
        /// Reopens the same interior rectangle that OnBuildingAdded closed and drops the building's
        /// spawn point, which is recomputed from the same position and rotation used when it was
        /// added.
        /// </summary>
        private void OnBuildingRemoved(BuildingData removedBuilding)
        {
            if (FarmService.CurrentFarmType != removedBuilding.FarmType)
            {
                return;
            }

            IntVector2 gridPos = removedBuilding.GridPosition;
            int xExtent = removedBuilding.IsRotated ? removedBuilding.YExtent : removedBuilding.XExtent;
            int yExtent = removedBuilding.IsRotated ? removedBuilding.XExtent : removedBuilding.YExtent;
            UpdateSearchGrid(gridPos.x + 1 - FarmService.CurrentFarm.OriginX, gridPos.y + 1 - FarmService.CurrentFarm.OriginY, xExtent - 1, yExtent - 1, true);
            RemoveSpawnPoint(removedBuilding, gridPos, removedBuilding.IsRotated);
            UpdateShuffleBags();
            CalculateAllowedCitizen();
            RecalculatePaths();
        }
        /// <summary>
        /// Rebuilds grid, spawn points and cap from scratch when the whole building set of the
        /// current farm type is replaced.
        /// </summary>
        private void OnBuildingOverwritten(FarmsType farmType)
        {
            if (FarmService.CurrentFarmType != farmType)
            {
                return;
            }

            GenerateGrid();
        }

        /// <summary>
        /// The old footprint uses oldRotation and oldPosition so cells are reopened and the old
        /// point removed exactly as they were added; only then is the new footprint closed. Both
        /// removal and addition take the residential check from newBuildingData, so the residential
        /// count, and thus the cap, does not change here.
        /// </summary>
        private void OnBuildingMoved(BuildingData newBuildingData, bool oldRotation, IntVector2 oldPosition)
        {
            if (FarmService.CurrentFarmType != newBuildingData.FarmType)
            {
                return;
            }

            int xExtent = oldRotation ? newBuildingData.YExtent : newBuildingData.XExtent;
            int yExtent = oldRotation ? newBuildingData.XExtent : newBuildingData.YExtent;
            UpdateSearchGrid(oldPosition.x + 1 - FarmService.CurrentFarm.OriginX, oldPosition.y + 1 - FarmService.CurrentFarm.OriginY, xExtent - 1, yExtent - 1, true); 
            RemoveSpawnPoint(newBuildingData, oldPosition, oldRotation);

            IntVector2 gridPos = newBuildingData.GridPosition;
            xExtent = newBuildingData.IsRotated ? newBuildingData.YExtent : newBuildingData.XExtent;
            yExtent = newBuildingData.IsRotated ? newBuildingData.XExtent : newBuildingData.YExtent;
            UpdateSearchGrid(gridPos.x + 1 - FarmService.CurrentFarm.OriginX, gridPos.y + 1 - FarmService.CurrentFarm.OriginY, xExtent - 1, yExtent - 1, false);
            AddSpawnPoint(newBuildingData, gridPos, newBuildingData.IsRotated);
            UpdateShuffleBags();
            RecalculatePaths();
        }
        private void OnExpansionUnlocked(FarmsType farmType, int expansionId)
        {
            if (FarmService.CurrentFarmType != farmType)
            {
                return;
            }

            // The expansion position is in farm coordinates and is shifted by the origin; the
            // whole expansion block is set walkable.
            IntVector2 expansionPos = ExpansionService.GetExpansionPosition(FarmService.CurrentFarm.IsMyPlayer, farmType, expansionId);
            int expansionSizeX = FarmService.CurrentFarm.ExpansionSizeX;
            int expansionSizeY = FarmService.CurrentFarm.ExpansionSizeY;
            UpdateSearchGrid(expansionPos.x - FarmService.CurrentFarm.OriginX, expansionPos.y - FarmService.CurrentFarm.OriginY, expansionSizeX, expansionSizeY, true);
        }

        private void OnExpansionLocked(FarmsType farmType, int expansionId)
        {
            if (FarmService.CurrentFarmType != farmType)
            {
                return;
            }

            IntVector2 expansionPos = ExpansionService.GetExpansionPosition(FarmService.CurrentFarm.IsMyPlayer, farmType, expansionId);
            int expansionSizeX = FarmService.CurrentFarm.ExpansionSizeX;
            int expansionSizeY = FarmService.CurrentFarm.ExpansionSizeY;
            // Closing the block can cut through existing paths, so live citizens repath
            // afterwards.
            UpdateSearchGrid(expansionPos.x - FarmService.CurrentFarm.OriginX, expansionPos.y - FarmService.CurrentFarm.OriginY, expansionSizeX, expansionSizeY, false);
            RecalculatePaths();
        }

        private void OnExpansionOverwritten(FarmsType farmType)
        {
            if (FarmService.CurrentFarmType != farmType)
            {
                return;
            }

            // Walking citizens are removed before the grid for the replaced expansion set is
            // rebuilt.
            DestroySpawnedCitizens();
            GenerateGrid();
            RecalculatePaths();
        }
        #endregion Services
        /// <summary>
        /// Runs on every farm switch without a farm-type check; GenerateGrid reads
        /// FarmService.CurrentFarm rather than the farmData passed in.
        /// </summary>
        private void OnFarmSwitched(FarmData farmData)
        {
            DestroySpawnedCitizens();
            GenerateGrid();
            RecalculatePaths();
        }
        /// <summary>
        /// Hands each walking citizen the current jumpPointParam so it searches the updated grid.
        /// </summary>
        private void RecalculatePaths()
        {
            for (int i = 0; i < _spawnedCitizen.Count; ++i)
            {
                _spawnedCitizen[i].Recalculate(jumpPointParam);
            }
        }

        /// <summary>
        /// The category comes from the residential table entry for XmlId and Level; the point
        /// itself is then looked up by XmlId and VisualLevel.
        /// </summary>
        private void AddSpawnPoint(BuildingData building, IntVector2 position, bool isRotated)
        {
            if (spawnPointDefinition.IsResidential(building.XmlId, building.Level))
            {
                AddResidentialSpawnPoints(building, position, isRotated);
            }
            else
            {
                AddNonResidentialSpawnPoints(building, position, isRotated);
            }
        }

        /// <summary>
        /// A building without a definition still gets a point at its own grid corner (local offset
        /// zero). Rotation swaps the local offsets: local (2, 1) on a rotated building at (10, 5)
        /// with origin (0, 0) gives (11, 7). Points at negative indices are skipped.
        /// </summary>
        private void AddNonResidentialSpawnPoints(BuildingData building, IntVector2 position, bool isRotated)
        {
            if (!spawnPointDefinition.TryGetValue(building, out IntVector2 localPoint, false))
            {
                localPoint = IntVector2.zero;
            }
            GridPos spawnPoint;
            if (isRotated)
            {
                spawnPoint = new GridPos(position.x + localPoint.y - FarmService.CurrentFarm.OriginX, position.y + localPoint.x - FarmService.CurrentFarm.OriginY);
            }
            else
            {
                spawnPoint = new GridPos(position.x + localPoint.x - FarmService.CurrentFarm.OriginX, position.y + localPoint.y - FarmService.CurrentFarm.OriginY);
            }
            if (spawnPoint.y < 0 || spawnPoint.x < 0)
            {
                return;
            }
            _nonResidentialSpawnPoints.Add(spawnPoint);
        }

        /// <summary>
        /// Unlike the non-residential case, a building with no residential definition adds no point
        /// at all.
        /// </summary>
        private void AddResidentialSpawnPoints(BuildingData building, IntVector2 position, bool isRotated)
        {
            if (spawnPointDefinition.TryGetValue(building, out IntVector2 localPoint, true))
            {
                GridPos spawnPoint;
                if (isRotated)
                {
                    spawnPoint = new GridPos(position.x + localPoint.y - FarmService.CurrentFarm.OriginX, position.y + localPoint.x - FarmService.CurrentFarm.OriginY);
                }
                else
                {
                    spawnPoint = new GridPos(position.x + localPoint.x - FarmService.CurrentFarm.OriginX, position.y + localPoint.y - FarmService.CurrentFarm.OriginY);
                }
                _residentialSpawnPoints.Add(spawnPoint);
            }
        }

        /// <summary>
        /// Must receive the same position and rotation as the matching AddSpawnPoint, because the
        /// point is recomputed rather than stored per building; List.Remove then drops only the
        /// first equal entry.
        /// </summary>
        private void RemoveSpawnPoint(BuildingData building, IntVector2 position, bool isRotated)
        {
            if (spawnPointDefinition.IsResidential(building.XmlId, building.Level))
            {
                RemoveResidentialSpawnPoint(building, position, isRotated);
            }
            else
            {
                RemoveNonResidentialSpawnPoints(building, position, isRotated);
            }
        }

        /// <summary>
        /// Repeats the steps of AddNonResidentialSpawnPoints so the recomputed point equals the one
        /// added, and skips the same negative points.
        /// </summary>
        private void RemoveNonResidentialSpawnPoints(BuildingData building, IntVector2 position, bool isRotated)
        {
            if (!spawnPointDefinition.TryGetValue(building, out IntVector2 localPoint, false))
            {
                localPoint = IntVector2.zero;
            }
            GridPos spawnPoint;
            if (isRotated)
            {
                spawnPoint = new GridPos(position.x + localPoint.y - FarmService.CurrentFarm.OriginX, position.y + localPoint.x - FarmService.CurrentFarm.OriginY);
            }
            else
            {
                spawnPoint = new GridPos(position.x + localPoint.x - FarmService.CurrentFarm.OriginX, position.y + localPoint.y - FarmService.CurrentFarm.OriginY);
            }
            if (spawnPoint.y < 0 || spawnPoint.x < 0)
            {
                return;
            }
            _nonResidentialSpawnPoints.Remove(spawnPoint);
        }

        /// <summary>
        /// Returns early when there is no residential definition, matching
        /// AddResidentialSpawnPoints, which added nothing in that case.
        /// </summary>
        private void RemoveResidentialSpawnPoint(BuildingData building, IntVector2 position, bool isRotated)
        {
            if (!spawnPointDefinition.TryGetValue(building, out IntVector2 localPoint, true))
            {
                return;
            }
            GridPos spawnPoint;
            if (isRotated)
            {
                spawnPoint = new GridPos(position.x + localPoint.y - FarmService.CurrentFarm.OriginX, position.y + localPoint.x - FarmService.CurrentFarm.OriginY);
            }
            else
            {
                spawnPoint = new GridPos(position.x + localPoint.x - FarmService.CurrentFarm.OriginX, position.y + localPoint.y - FarmService.CurrentFarm.OriginY);
            }
            _residentialSpawnPoints.Remove(spawnPoint);
        }

        #region Spawning and Removing
        private void Update()
        {
            // While paused, citizens freeze and the spawn timer does not advance.
            if (animationsActivated && !fullScreenActive)
            {
                for (int i = 0; i < _spawnedCitizen.Count; i++)
                {
                    _spawnedCitizen[i].Update();
                }
                passedTime += Time.deltaTime;
                if (passedTime < spawnInterval)
                {
                    return;
                }
                // The timer resets at every interval even when no spawn happens: with
                // spawnInterval 2 and 0.5-second frames, a spawn is tried every fourth frame.
                passedTime = 0;
                // A spawn needs room under allowedCitizen and at least one point of each kind,
                // since every route draws from both bags.
                if (_spawnedCitizen.Count < allowedCitizen && _residentialSpawnPoints.Count > 0 && _nonResidentialSpawnPoints.Count > 0)
                {
                    SpawnNewCitizen();
                }
            }
        }

        /// <summary>
        /// Unsubscribes first so each completion is handled once. After the awaited despawn, the
        /// citizen is pooled only if it is still in _spawnedCitizen; one removed meanwhile, for
        /// example by DestroySpawnedCitizens, is dropped. Pools are keyed by the skin the citizen
        /// actually used.
        /// </summary>
        private async void OnCitizenCompleted(Citizen citizen)
        {
            citizen.Completed -= OnCitizenCompleted;
            await citizen.Despawn();
            if (!_spawnedCitizen.Remove(citizen))
            {
                return;
            }

            // If the pool dos not exist yet, create it already
            if (!_citizenPools.TryGetValue(citizen.UsedSkin, out Stack<Citizen> citizenStack))
            {
                citizenStack = new Stack<Citizen>(1);
                _citizenPools.Add(citizen.UsedSkin, citizenStack);
            }
            citizenStack.Push(citizen);
        }

        private ShuffleBag<string> _skinsShuffleBag;
        private ShuffleBag<GridPos> _residentialSpawnPointsShuffleBag;
        private ShuffleBag<GridPos> _nonResidentialSpawnPointsShuffleBag;
        /// <summary>
        /// Reuses an idle citizen with the drawn skin when its pool has one, else creates a new
        /// one.
        /// </summary>
        private void SpawnNewCitizen()
        {
            string skin = _skinsShuffleBag.Next();
            Citizen newCitizen;
            // Check if there's an existing Citizen in the corresponding stack
            if (_citizenPools.TryGetValue(skin, out Stack<Citizen> citizenStack) && citizenStack.Count > 0)
            {
                newCitizen = citizenStack.Pop();
            }
            else
            {
                newCitizen = new Citizen();
            }
            // The route is residential, two non-residential, an optional third non-residential,
            // then residential, so it has four or five points.
            List<GridPos> gridPosArray = new() { _residentialSpawnPointsShuffleBag.Next(), _nonResidentialSpawnPointsShuffleBag.Next(), _nonResidentialSpawnPointsShuffleBag.Next() };

            // Integer Random.Range excludes its upper bound, so this returns 0 or 1 and adds the
            // extra stop half the time.
            if(UnityEngine.Random.Range(0, 2) == 1)
            {
                gridPosArray.Add(_nonResidentialSpawnPointsShuffleBag.Next());
            }
            gridPosArray.Add(_residentialSpawnPointsShuffleBag.Next());
            
            _spawnedCitizen.Add(newCitizen);
            newCitizen.Completed += OnCitizenCompleted;
            newCitizen.Spawn(gridPosArray, skin, UnityEngine.Random.Range(_walkingTimeRange.x, _walkingTimeRange.y), jumpPointParam);
        }

        /// <summary>
        /// Builds a fresh bag sized to the list and filled in list order; an empty list gives an
        /// empty bag, which Update never draws from because it checks both list counts first.
        /// </summary>
        private static ShuffleBag<GridPos> GetSpawnPointsShuffleBag(IReadOnlyList<GridPos> spawnPointsList)
        {
            ShuffleBag<GridPos> spawnPointsShuffleBag = new(spawnPointsList.Count, Time.frameCount);
            for (int i = 0; i < spawnPointsList.Count; ++i)
            {
                spawnPointsShuffleBag.Add(spawnPointsList[i]);
            }
            return spawnPointsShuffleBag;
        }

        #endregion

        /// <summary>
        /// Overwritten from SettingsService in OnEnable before the first Update.
        /// </summary>
        private bool animationsActivated = true;

        /// <summary>
        /// Per-expansion map kept from the last GenerateGrid; each entry is written as the walkable
        /// value of its whole block.
        /// </summary>
        private bool[,] expansionMap;

        /// <summary>
        /// Two citizens per residential point plus two, raised to at least minCitizen and then
        /// capped at totalMaxCitizen: with minCitizen 5 and totalMaxCitizen 20, 3 residential
        /// points give 8 and 10 points give 20.
        /// </summary>
        private void CalculateAllowedCitizen()
        {
            allowedCitizen = (int)Mathf.Min(totalMaxCitizen, Mathf.Max(minCitizen, Mathf.Ceil(_residentialSpawnPoints.Count * 2) + 2));
        }

        /// <summary>
        /// Lifts totalMaxCitizen when needed so the new minimum is not clamped away: amount 30 with
        /// a maximum of 20 raises the maximum to 30 and sets the cap to 30. Citizens already
        /// walking above a lowered cap stay; Update simply stops spawning.
        /// </summary>
        public void OverwriteMinCitizen(int amount)
        {
            minCitizen = amount;
            if (totalMaxCitizen < minCitizen)
            {
                totalMaxCitizen = minCitizen;
            }

            CalculateAllowedCitizen();
        }
    }
}
