/*
 * Builds a fence around the current farm's expansions, styles every piece from the farm's single
 * fence building and keeps a construction indicator above the gate. OnEnable creates a
 * FencePositioner that shares the spawnedFence list, subscribes to building, expansion and farm
 * events, then builds the fence and places the indicator; OnDisable destroys the pieces and
 * unsubscribes. GenerateNewFence must run before the indicator data is read, because UpdateFence
 * sets RecipeMappingId, which FakeBuildingData, CheckIndicators and the event filters all key on.
 * A fence click either finishes an elapsed construction or upgrade, or opens the context menu,
 * which reads the IContextMenuBuildingObject members at the end.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;


namespace PELSALIA.AoK {
    public sealed class FenceController : MonoBehaviour, IContextMenuBuildingObject {
#region Fields & Properties

        [SerializeField]
        private FenceComponent prefab;

        /// <summary>
        /// Created anew in every OnEnable, so the editor button and all handlers rely on the
        /// component having been enabled first.
        /// </summary>
        private FencePositioner positioner;

        [SerializeField]
        private int indicatorPositionOffsetY = 6; 

        /// <summary>
        /// Filled through the positioner, restyled by UpdateFence and emptied by Clear; the initial
        /// capacity of 20 only presizes the list.
        /// </summary>
        private readonly List<FenceComponent> spawnedFence = new List<FenceComponent>(20);
        /// <summary>
        /// One reused indicator object; its position and BuildingData are rewritten after each
        /// fence rebuild instead of making a new one.
        /// </summary>
        private readonly BuildingIndicatorObject indicatorObject = new BuildingIndicatorObject();

        public Vector2 FocusPosition => IsoTools.IsoWorld.Instance.IsoToScreen(positioner.GateFocusPosition);

        /// <summary>
        /// Building id of the fence building, set only in UpdateFence; until the first successful
        /// update it holds the int default 0.
        /// </summary>
        public int RecipeMappingId { get; private set; }
        #endregion
        #region Unity specific

        private void Awake() {
            SceneInfoService.Register(this);
        }

        private void OnEnable()
        {
            // Uses the current farm's ExpansionSizeX, so a positioner built here keeps that size
            // until the next enable.
            positioner = new FencePositioner(spawnedFence, prefab, FarmService.CurrentFarm.ExpansionSizeX, OnFenceClicked);
            BuildingService.BuildingStateChanged += OnBuildingStateChanged;
            BuildingService.UpgradeFinished += OnUpgradeSkipped;
            BuildingService.BuildingsOverwritten += OnBuildingsOverwritten;
            ExpansionService.ExpansionUnlocked += OnExpansionUnlocked;
            ExpansionService.ExpansionLocked += OnExpansionLocked;
            ExpansionService.ExpansionsOverwritten += OnExpansionOverwritten;
            FarmService.CurrentFarmSwitched += OnFarmSwitched;
            BuildingService.ConstructionAdded += OnConstructionAdded;
            BuildingService.ConstructionRemoved += OnConstructionRemoved;
            BuildingService.ConstructionCompleted += OnBuildingStateChanged;


            // The fence is built before the indicator lines below so that RecipeMappingId is
            // already set when FakeBuildingData and CheckIndicators look the building up.
            GenerateNewFence();
            var screenPos = IsoTools.IsoWorld.Instance.IsoToScreen(positioner.GateFocusPosition);
            // For example, a gate at screen (100, 40) with the default offset of 6 puts the
            // indicator at (100, 46).
            indicatorObject.IndicatorPosition = new Vector3(screenPos.x, screenPos.y + indicatorPositionOffsetY);
            indicatorObject.BuildingData = FakeBuildingData(new IntVector2(positioner.GateFocusPosition.x, positioner.GateFocusPosition.y));
            CheckIndicators();
        }

        private void OnDisable()
        {
            // Fence pieces are destroyed before the unsubscribes, so no handler can restyle pieces
            // that are being removed.
            Clear();
            BuildingService.BuildingStateChanged -= OnBuildingStateChanged;
            BuildingService.BuildingsOverwritten -= OnBuildingsOverwritten;
            BuildingService.UpgradeFinished -= OnUpgradeSkipped;
            ExpansionService.ExpansionUnlocked -= OnExpansionUnlocked;
            ExpansionService.ExpansionLocked -= OnExpansionLocked;
            ExpansionService.ExpansionsOverwritten -= OnExpansionOverwritten;
            FarmService.CurrentFarmSwitched -= OnFarmSwitched;
            BuildingService.ConstructionAdded -= OnConstructionAdded;
            BuildingService.ConstructionRemoved -= OnConstructionRemoved;
            BuildingService.ConstructionCompleted  -= OnBuildingStateChanged;
        }
        private void OnDestroy() {
            SceneInfoService.Remove<FenceController>();
        }

        /// <summary>
        /// Entries Unity has already destroyed compare equal to null and are skipped; the list is
        /// emptied in any case so the next build starts from zero.
        /// </summary>
        private void Clear() {
            for (int i = 0; i < spawnedFence.Count; i++) {
                if (spawnedFence[i] != null) {
                    Destroy(spawnedFence[i].gameObject);
                }
            }

            spawnedFence.Clear();
        }
        #endregion

        #region Event receiver

        [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Large)]
        private void GenerateNewFenceInEditor(FenceData fenceData) {
            var expansionMap = new[,] {
                {false, false, false, false, false, false},
                {false, false, false, false, false, false},
                {false, false, false, true, false, true},
                {false, true, true, true, false, true},
                {false, false, false, true, true, true},
                {false, true, true, true, false, true}
            };
            positioner.PositionFence(expansionMap);
            UpdateFence(fenceData);

        }

        [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Large)]
        private void GenerateNewFence() {
            // The map comes from the service for the current farm and player, sized by the farm's
            // ExpansionX and ExpansionY.
            var expansionMap = ExpansionService.GenerateExpansionsMap(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType,
                                                                      FarmService.CurrentFarm.ExpansionX, FarmService.CurrentFarm.ExpansionY);

            // On a null map the method returns before positioning or styling, so the pieces from
            // the last build stay and RecipeMappingId keeps its old value.
            if(expansionMap == null)
            {
                GGLog.LogError("Can't read expansion map for current farm. No fence for you...", LogMessageType.Expansion);
                return;
            }

            positioner.PositionFence(expansionMap);
            var data = FetchCurrentFence();
            UpdateFence(data);
        }
        /// <summary>
        /// A null argument leaves both the pieces and RecipeMappingId unchanged; otherwise every
        /// spawned piece gets the same level and wall name.
        /// </summary>
        private void UpdateFence(FenceData data) {
            if(data == null) {
                return;
            }

            RecipeMappingId = data.BuildingId;
            var level = data.Level;
            var wallName = data.WallName;
            for (int i = 0; i < spawnedFence.Count; i++) {
                spawnedFence[i].AdjustVisual(level, wallName);
            }


        }

        /// <summary>
        /// Zero fence buildings gives null; more than one logs a warning and uses the first in the
        /// returned order; exactly one is used as is.
        /// </summary>
        private static FenceData FetchCurrentFence() {
            var buildingDatas = BuildingService.GetBuildingsByShopCategory(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, shopCategoryType.fence);
            if(buildingDatas.Count != 1) {
                if(buildingDatas.Count == 0)
                    return null;

                GGLog.LogWarning($"On the farm with id {FarmService.CurrentFarmType} is more than one building of type {shopCategoryType.fence} set!", LogMessageType.Building);
            }
            var building = buildingDatas[0];

            return FenceData.FromBuildingData(building);
        }

        /// <summary>
        /// Looks the building up by RecipeMappingId and stamps the given grid position onto the
        /// returned object, so the indicator and particles anchor at the gate; null if no building
        /// matches.
        /// </summary>
        private BuildingData FakeBuildingData(IntVector2 gridPosition)
        {
            var building = BuildingService.GetBuilding(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, RecipeMappingId);

            if (building != null)
            {
                building.GridPosition = gridPosition;
            }
            return building;
        }

        /// <summary>
        /// Shows the indicator while construction data exists for the fence building and
        /// deactivates it otherwise, so it is safe to call after any change.
        /// </summary>
        private void CheckIndicators()
        {
            var constructionData = BuildingService.GetConstructionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, RecipeMappingId);

            if (constructionData != null)
            {
                IndicatorService.ShowIndicatorForConstruction(indicatorObject, constructionData);

                // The wiggle is applied only when this restriction check returns true.
                if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.BuildingIndicatorWiggleDisable))
                {
                    IndicatorService.WiggleIndicator(indicatorObject);
                }
            }
            else
            {
                IndicatorService.DeactivateIndicator(indicatorObject);
            }
        }

        /// <summary>
        /// Events for other buildings are ignored; for the fence building the pieces are restyled
        /// from the new level before the indicator is re-checked.
        /// </summary>
        private void OnBuildingStateChanged(BuildingData data)
        {
            if (data.BuildingId != RecipeMappingId)
            {
                return;
            }

            UpdateFence(FenceData.FromBuildingData(data));
            CheckIndicators();
        }

        /// <summary>
        /// A finished upgrade only re-checks the indicator; restyling comes through
        /// BuildingStateChanged or ConstructionCompleted.
        /// </summary>
        private void OnUpgradeSkipped(BuildingData data)
        {
            if (data.BuildingId != RecipeMappingId)
            {
                return;
            }

            CheckIndicators();
        }

        /// <summary>
        /// Runs for any removed construction, whatever its building, because CheckIndicators itself
        /// filters by RecipeMappingId.
        /// </summary>
        private void OnConstructionRemoved(FarmsType farmsType, int i)
        {
            CheckIndicators();
        }
        /// <summary>
        /// Same as removal: any added construction triggers a re-check that filters by
        /// RecipeMappingId.
        /// </summary>
        private void OnConstructionAdded(ConstructionData constructionData)
        {
            CheckIndicators();
        }

        /// <summary>
        /// Only changes on the farm type currently shown matter; the fence is rebuilt, then the
        /// indicator is moved to the new gate and given fresh building data.
        /// </summary>
        private void OnExpansionUnlocked(FarmsType farmType, int expansionId)
        {
            if (farmType != FarmService.CurrentFarmType)
            {
                return;
            }

            GenerateNewFence();
            var building = FakeBuildingData(new IntVector2(positioner.GateFocusPosition));
            var screenPos = IsoTools.IsoWorld.Instance.IsoToScreen(positioner.GateFocusPosition);
            indicatorObject.IndicatorPosition = new Vector3(screenPos.x, screenPos.y + indicatorPositionOffsetY);
            indicatorObject.BuildingData = FakeBuildingData(new IntVector2(positioner.GateFocusPosition.x, positioner.GateFocusPosition.y));
            CheckIndicators();
        }

        /// <summary>
        /// Mirrors the unlock handler, since locking also changes the fence outline and can move
        /// the gate.
        /// </summary>
        private void OnExpansionLocked(FarmsType farmType, int expansionId)
        {
            if (farmType != FarmService.CurrentFarmType)
            {
                return;
            }

            GenerateNewFence();
            var building = FakeBuildingData(new IntVector2(positioner.GateFocusPosition));
            var screenPos = IsoTools.IsoWorld.Instance.IsoToScreen(positioner.GateFocusPosition);
            indicatorObject.IndicatorPosition = new Vector3(screenPos.x, screenPos.y + indicatorPositionOffsetY);
            indicatorObject.BuildingData = FakeBuildingData(new IntVector2(positioner.GateFocusPosition.x, positioner.GateFocusPosition.y));
            CheckIndicators();
        }

        /// <summary>
        /// A bulk expansion overwrite for the shown farm type gets the same rebuild and indicator
        /// move as a single unlock.
        /// </summary>
        private void OnExpansionOverwritten(FarmsType farmType)
        {
            if (farmType != FarmService.CurrentFarmType) {
                return;
            }

            GenerateNewFence();
            var building = FakeBuildingData(new IntVector2(positioner.GateFocusPosition));
            var screenPos = IsoTools.IsoWorld.Instance.IsoToScreen(positioner.GateFocusPosition);
            indicatorObject.IndicatorPosition = new Vector3(screenPos.x, screenPos.y + indicatorPositionOffsetY);
            indicatorObject.BuildingData = FakeBuildingData(new IntVector2(positioner.GateFocusPosition.x, positioner.GateFocusPosition.y));
            CheckIndicators();
        }

        /// <summary>
        /// Runs for every switch without a farm type check, since the current farm itself changed.
        /// </summary>
        private void OnFarmSwitched(FarmData farmData) {
            GenerateNewFence();
            var building = FakeBuildingData(new IntVector2(positioner.GateFocusPosition));
            var screenPos = IsoTools.IsoWorld.Instance.IsoToScreen(positioner.GateFocusPosition);
            indicatorObject.IndicatorPosition = new Vector3(screenPos.x, screenPos.y + indicatorPositionOffsetY);
            indicatorObject.BuildingData = FakeBuildingData(new IntVector2(positioner.GateFocusPosition.x, positioner.GateFocusPosition.y));
            CheckIndicators();
        }

        private void OnFenceClicked(IntVector2 gridPosition) {
            // Clicks do nothing while fence clicks are inactive or no fence building is found.
            if (FarmStateService.IsFenceClicksActive()) {
                var buildingData = FakeBuildingData(new IntVector2(positioner.GateFocusPosition));
                if (buildingData == null) {
                    return;
                }
                var construction = BuildingService.GetConstructionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
                // A timer at or below zero with state Constructing finishes construction; with
                // state Upgrading it finishes the upgrade; any other case, including no
                // construction, opens the context menu.
                if (construction != null && construction.RemainingTime.RemainingTime <= 0f
                                         && construction.BuildingState == BuildingState.Constructing) {
                    ParticleService.ShowParticle(buildingData, ParticleType.BuildingCelebration);
                    FinishConstructionServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, buildingData.BuildingId);
                } else if (construction != null && construction.RemainingTime.RemainingTime <= 0f
                                                && construction.BuildingState == BuildingState.Upgrading) {
                    ParticleService.ShowParticle(buildingData, ParticleType.BuildingCelebration);
                    FinishUpgradeServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, buildingData.BuildingId);
                }
                else
                {
                    ContextMenuService.OpenContextMenu(this);
                }
            }
        }
        #endregion

        private void OnBuildingsOverwritten(FarmsType farmType)
        {
            // Only the fence rebuild depends on the farm type; the indicator position and data are
            // refreshed for any overwrite.
            if (farmType == FarmService.CurrentFarmType)
            {
                GenerateNewFence();
            }
            var screenPos = IsoTools.IsoWorld.Instance.IsoToScreen(positioner.GateFocusPosition);
            indicatorObject.IndicatorPosition = new Vector3(screenPos.x, screenPos.y + indicatorPositionOffsetY);
            indicatorObject.BuildingData = FakeBuildingData(new IntVector2(positioner.GateFocusPosition.x, positioner.GateFocusPosition.y));
        }

        /// <summary>
        /// Unity passes false when the app resumes, and only then is the indicator re-evaluated.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if(!pauseStatus)
            {
                CheckIndicators();
            }
        }

        /// <summary>
        /// Serializable so it can be typed as the editor button's argument; the field defaults only
        /// take effect where no building data is used.
        /// </summary>
        [System.Serializable]
        public class FenceData {
            public int BuildingId = 1;
            public int Level = 1;
            public string WallName = "wall";

            /// <summary>
            /// Level and id come straight from the building, while the wall name is the name of the
            /// balancing entry found by the building's XmlId.
            /// </summary>
            public static FenceData FromBuildingData(BuildingData buildingData) {
                var balancingType = BalancingDataService.GetBalancingData<buildingType>(buildingData.XmlId);
                var wallName = balancingType.name;
                return new FenceData { Level = buildingData.Level, BuildingId = buildingData.BuildingId, WallName = wallName};
            }
        }

        public bool IsNameActivated => true;
        /// <summary>
        /// Falls back to an empty string when no fence building is found.
        /// </summary>
        public string NameTextId => BuildingData?.LocaKey ?? string.Empty;

        /// <summary>
        /// Each read runs a fresh lookup through FakeBuildingData, so it is never cached and may
        /// return null.
        /// </summary>
        public BuildingData BuildingData => FakeBuildingData(new IntVector2(positioner.GateFocusPosition));
        public IContextMenuNamedObjectSublineMode SublineMode => IContextMenuNamedObjectSublineMode.Level;
        /// <summary>
        /// Shows "0" when no fence building is found, otherwise the level formatted through
        /// localization.
        /// </summary>
        public string SublineValue => BuildingData == null ? "0" : Core.Localization.Localize.Number(BuildingData.Level);

        /// <summary>
        /// Returning null tells the context menu that the fence offers no recipes.
        /// </summary>
        public RecipesType[] AvailableRecipes => null;
    }
}
