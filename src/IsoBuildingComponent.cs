/*
 * A MonoBehaviour on an isometric object that stands for one placed building. It loads the
 * building prefab and its basement platform from asset bundles asynchronously and keeps both
 * hidden until each has arrived. Then it shows them, raises BuildingLoaded and re-sorts the
 * sorting groups. Initialize must run first: it creates the input handler, sets the footprint and
 * calls UpdateBuilding. UpdateBuilding reloads graphics only when the computed asset name changes.
 * Bit flags in loadingStatus track which asset is still pending, and stored asset names drop stale
 * load callbacks. Pointer events go to an IsoInputHandler, which calls back into the tap and
 * long-tap events.
 */
using Core.Localization;
using DG.Tweening;
using PELSALIA.AoK.Generated.Balancing;
using IsoTools;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using SortingGroupExtensions = PELSALIA.AoK.SortingGroupExtensions;

namespace PELSALIA.AoK
{
    public sealed class IsoBuildingComponent : IsoObject, IPointerDownHandler, IPointerUpHandler, IIndicatorObject, IContextMenuRecipeObject, IContextMenuBuildingObject
    {
        /// <summary>
        /// Raised on a short tap reported by the input handler, and also when the building's
        /// indicator is tapped.
        /// </summary>
        public event Action<IsoBuildingComponent> BuildingTapped;
        public event Action<IsoBuildingComponent> BuildingLongTapped;
        /// <summary>
        /// Raised from CheckIfEverythingWasLoaded once the building and basement have both arrived
        /// after a reload.
        /// </summary>
        public event Action<IsoBuildingComponent, BuildingData> BuildingLoaded;
        /// <summary>
        /// Raised from OnDestroy with the BuildingData held at that time.
        /// </summary>
        public event Action<IsoBuildingComponent, BuildingData> Destroyed;


        private void OnTapped() // Tapped
        {
            BuildingTapped.Dispatch(this);
        }

        private void OnLongTapped() // LongPress Action
        {
            BuildingLongTapped.Dispatch(this);
        }


        #region Fields

        private const float kGroundIndicatorScaleFactor = 47.24f;

        [SerializeField]
        private SpriteRenderer groundIndicator;

        [SerializeField]
        private Transform buildingTransform;

        [SerializeField]
        private SortingGroup buildingSortingGroup;

        [SerializeField]
        private Transform basementTransform;

        [SerializeField]
        private SortingGroup basementSortingGroup;

        /// <summary>
        /// A 180° turn about Y that mirrors rotated buildings, used instead of separate rotated
        /// art.
        /// </summary>
        private static readonly Quaternion mirrorQuaternion = Quaternion.Euler(0, 180, 0);

        /// <summary>
        /// Set in Initialize. OnPointerDown and OnPointerUp depend on it being set before any input
        /// arrives.
        /// </summary>
        private IsoInputHandler inputHandler;

        /// <summary>
        /// Name of the building asset most recently requested. A load callback for any other name
        /// is ignored, so an older request that finishes late cannot replace a newer one.
        /// </summary>
        private string currentBuildingAssetName;
        private const InteractionSoundType productionSoundType = InteractionSoundType.None;

        /// <summary>
        /// Extents of the basement last requested. When the size is unchanged,
        /// UpdateBasementGraphic keeps the existing basement instead of reloading it.
        /// </summary>
        private Vector2Int spawnedBasementSize;
        private string currentBasementAssetName;

        private GameObject basementGameObject;

        /// <summary>
        /// Bit flags of BuildingLoadingStatus. A flag is cleared when a request starts and set when
        /// that asset arrives or is not needed.
        /// </summary>
        private BuildingLoadingStatus loadingStatus;

        /// <summary>
        /// Cached values where zero means "not computed yet"; the property getters fill them on
        /// demand.
        /// </summary>
        private Vector3 indicatorPosition = Vector3.zero;
        private Vector2 focusPosition = Vector2.zero;

        #endregion

        #region Properties

        public BuildingData BuildingData { get; private set; }
        public ProductionData ProductionData { get; private set; }

        public Vector2 FocusPosition
        {
            get
            {
                // Computed lazily, so a real focus at exactly (0,0) is recomputed on every read.
                if (focusPosition == Vector2.zero)
                    RefreshFocusPosition();
                return focusPosition;
            }
        }

        public BuildingComponent BuildingComponent { get; private set; }

        public Transform BuildingTransform
        {
            get { return buildingTransform; }
        }

        public Transform BasementTransform
        {
            get { return basementTransform; }
        }

        public int RecipeMappingId => (int) BuildingData.ShopCategory;
        public RecipesType[] AvailableRecipes => BuildingData.AvailableRecipes;
        public Vector3 IndicatorPosition
        {
            get
            {
                // Stays zero until a building with a sprite has been instantiated. After that, the
                // first computed value is kept until RefreshIndicatorPosition overwrites it.
                if (indicatorPosition == Vector3.zero && BuildingComponent != null && BuildingComponent.Renderer.sprite != null)
                {
                    indicatorPosition = BuildingComponent.Renderer.sprite.bounds.center + Configurations.FarmAssetConfiguration.IsoBuildingIndicatorOffeset;
                }

                return indicatorPosition;
            }
        }


        public void OnIndicatorTapped()
        {
            BuildingTapped.Dispatch(this);
        }

        public bool HasHalfProduction
        {
            get
            {
                return this.BuildingComponent != null && this.BuildingComponent.ProductionSteps == 3;
            }
        }

        public ProductionState CurrentProductionState
        {
            get
            {
                return this.BuildingComponent != null ? this.BuildingComponent.ProductionState : ProductionState.None;
            }
        }

        public static InteractionSoundType ProductionSoundType
        {
            get
            {
                return productionSoundType;
            }
        }

        #endregion

        #region MonoBehaviour methods

        private void OnDestroy()
        {
            Destroyed.Dispatch(this, this.BuildingData);
        }


        /// <summary>
        /// Called after all assets have loaded and whenever the recipe overlay changes, so newly
        /// added renderers are sorted inside their groups.
        /// </summary>
        private void ApplySortingGroups()
        {
            if (buildingSortingGroup != null)
                buildingSortingGroup.Sort();

            if (basementSortingGroup != null)
                basementSortingGroup.Sort();
        }

        /// <summary>
        /// Depends on inputHandler, so input arriving before Initialize has run would fail here.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            this.inputHandler.HandlePointerDown(eventData, CameraService.MainCamera.CameraPosition);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this.inputHandler.HandlePointerUp();
        }

        #endregion

        #region Updating

        /// <summary>
        /// Sets up input and places the footprint like UpdatePosition does, without the parts that
        /// need the loaded building, then starts loading it.
        /// </summary>
        public void Initialize(BuildingData buildingData, ProductionData productionData)
        {
            this.inputHandler = new IsoInputHandler(StartCoroutine, StopCoroutine)
            {
                TapAction = OnTapped,
                LongTapAction = OnLongTapped
            };
            this.ProductionData = productionData;

            // A rotated building swaps its extents, so a 2x4 building becomes size (4,2,3). The
            // third component is always 3.
            this.size = buildingData.IsRotated ? new Vector3(buildingData.YExtent, buildingData.XExtent, 3) : new Vector3(buildingData.XExtent, buildingData.YExtent, 3);
            // The iso position is the grid position shifted by one on each axis, so grid (5,7)
            // becomes (6,8,0).
            this.position = new Vector3(buildingData.GridPosition.x + 1, buildingData.GridPosition.y + 1, 0);

            UpdateBuilding(buildingData);
        }

        private static string GetBuildingName(BuildingData buildingData)
        {

            if (buildingData.BuildingState == BuildingState.Constructing || buildingData.BuildingState == BuildingState.Upgrading)
            {
                // Scaffolding is sized by the unrotated extents, and StateRanOut selects the
                // celebration scaffolding. Otherwise the prefab name is the building name followed
                // by the visual level.
                return Configurations.FarmAssetConfiguration.GetScaffolding(buildingData.XExtent, buildingData.YExtent, buildingData.StateRanOut);
            }
            else
            {
                int level = buildingData.VisualLevel;
                return FarmAssetConfiguration.GetBuildingPrefabName(buildingData.Name, (level));
            }
        }

        private void OnBuildingWasLoaded(GameObject asset)
        {
            // Drops results of superseded requests. Only the asset whose name matches the latest
            // request is instantiated.
            if (this.currentBuildingAssetName != asset.name) return;

            BuildingComponent component = asset.GetComponent<BuildingComponent>();
            if (component == null)
            {
                GGLog.LogWarning("Loaded building has no BuildingComponent on it: " + asset.name, LogMessageType.Assets);
                return;
            }
            // Instantiated under buildingTransform and keeping its local transform, so the
            // prefab's local offset is preserved.
            this.BuildingComponent = Instantiate(component, buildingTransform, false);

            // Stays hidden until CheckIfEverythingWasLoaded confirms that the basement is ready
            // too.
            SetBuildingVisibility(this.BuildingComponent, false);

            this.BuildingComponent.OverlayChanged += OnRecipeOverlayChanged;

            Transform componentTransform = BuildingComponent.transform;
            Vector3 buildingPosition = componentTransform.localPosition;
            buildingPosition.z = 0;  // Set zero to prevent setting in editor
            componentTransform.localPosition = buildingPosition;

            // The mirror rotation is applied to this object's transform, so the building and
            // basement both flip.
            transform.localRotation = BuildingData.IsRotated ? mirrorQuaternion : Quaternion.identity;

            // Production state and fence orientation must be applied to the new instance, because
            // anything set on the previous instance was lost when it was destroyed.
            if (this.BuildingComponent != null)
            {
                // Set the production for the loaded building
                this.UpdateProduction(this.ProductionData);

                // Update the fences
                this.UpdateRotation();
            }

            RefreshIndicatorPosition();
            // Marks the building as done, then checks whether the basement is done too.
            loadingStatus |= BuildingLoadingStatus.BuildingWasLoaded;
            this.CheckIfEverythingWasLoaded();
        }

        private void OnBasementWasLoaded(GameObject asset)
        {
            if (this.currentBasementAssetName != asset.name) return;

            // Instantiated inactive. It is switched on only when the building is also ready.
            basementGameObject = Instantiate(asset, this.basementTransform, false);
            basementGameObject.SetActive(false);

            loadingStatus |= BuildingLoadingStatus.BasementWasLoaded;
            this.CheckIfEverythingWasLoaded();
        }

        private static void SetBuildingVisibility(BuildingComponent component, bool isVisible)
        {
            if (component == null) return;

            component.Renderer.enabled = isVisible;
            if (component.FenceRenderer != null)
                component.FenceRenderer.enabled = isVisible;
        }

        private void CheckIfEverythingWasLoaded()
        {
            // Both flags are required. BuildingComponent is also checked, because the basement
            // path can set its flag before the building exists.
            if (this.BuildingComponent == null || loadingStatus != BuildingLoadingStatus.AllAssetsWereLoaded)
                return;

            // Re-enables a basement that was instantiated inactive or hidden by an unchanged-size
            // update.
            if (this.basementGameObject != null && !this.basementGameObject.activeSelf)
                this.basementGameObject.SetActive(true);

            SetBuildingVisibility(this.BuildingComponent, true);

            this.BuildingLoaded.Dispatch(this, this.BuildingData);

            this.ApplySortingGroups();
        }

        private void DestroyBuilding()
        {
            if (this.BuildingComponent != null)
            {
                // Unsubscribes before destroying, so a destroyed component cannot re-sort this
                // building.
                this.BuildingComponent.OverlayChanged -= OnRecipeOverlayChanged;

                Destroy(this.BuildingComponent.gameObject);
                this.BuildingComponent = null;
            }
        }

        private void DestroyBasement()
        {
            if (this.basementGameObject != null)
            {
                Destroy(this.basementGameObject);
                this.basementGameObject = null;
            }
        }

        private void RefreshIndicatorPosition()
        {
            // Uses the renderer's world bounds, whereas the IndicatorPosition getter uses the
            // sprite's local bounds. This requires a loaded BuildingComponent.
            indicatorPosition = BuildingComponent.Renderer.bounds.center + Configurations.FarmAssetConfiguration.IsoBuildingIndicatorOffeset;
        }

        private void RefreshFocusPosition()
        {
            // The focus is the screen point of the grid position plus half of the screen-space
            // vector of the extents. Unrotated buildings use extents reduced by 5 on each axis;
            // rotated buildings use the swapped extents.
            var centerScreenPos = IsoWorld.Instance.IsoToScreen(new Vector3(BuildingData.GridPosition.x, BuildingData.GridPosition.y, 0));

            var offsetGridPosition = this.BuildingData.IsRotated ? new IntVector2(BuildingData.YExtent, BuildingData.XExtent) : new IntVector2(BuildingData.XExtent - 5, (BuildingData.YExtent - 5));
            var focusOffsetPosition = IsoWorld.Instance.IsoToScreen(new Vector3(offsetGridPosition.x, offsetGridPosition.y, 0));

            focusPosition = new Vector2(
                centerScreenPos.x + (focusOffsetPosition.x * 0.5f),
                centerScreenPos.y + (focusOffsetPosition.y * 0.5f));
        }

        public void UpdateBuilding(BuildingData buildingData)
        {
            this.BuildingData = buildingData;
            // For the balancing entry with XmlId 188, only the data is stored and no graphics are
            // requested.
            if (buildingData.XmlId == 188)
                return;

            // An identical asset name means nothing needs reloading, for example after an upgrade
            // that keeps the same visual level.
            bool nameEqual = GetBuildingName(buildingData).Equals(currentBuildingAssetName);
            if (!nameEqual)
            {
                UpdateBuildingGraphic(buildingData);
                UpdateBasementGraphic(buildingData);
            }
        }

        private void UpdateBuildingGraphic(BuildingData buildingData)
        {
            DestroyBuilding();

            string buildingName = GetBuildingName(buildingData);
            // The flag is cleared before the request, so the building stays hidden until the
            // matching callback sets it again.
            loadingStatus &= ~BuildingLoadingStatus.BuildingWasLoaded;
            currentBuildingAssetName = buildingName;
            // A failed load only logs a warning. The building flag stays cleared, so the building
            // stays hidden and BuildingLoaded is not raised.
            AssetBundleService.Get<GameObject>(buildingName).Then(OnBuildingWasLoaded, (ex) =>
            {
                GGLog.LogWarning($"Can't load building asset '{buildingName}'. Check your asset bundle assignments.\nException: {ex}", LogMessageType.Assets);
            });
        }

        private void UpdateBasementGraphic(BuildingData buildingData)
        {
            // With no basement slot, or a basement of the same size, the basement counts as loaded
            // immediately. An existing basement is hidden here and shown again by
            // CheckIfEverythingWasLoaded once the new building arrives.
            if (basementTransform == null || (spawnedBasementSize.x == buildingData.XExtent && spawnedBasementSize.y == buildingData.YExtent))
            {
                loadingStatus |= BuildingLoadingStatus.BasementWasLoaded;
                if (basementGameObject != null)
                {
                    basementGameObject.SetActive(false);
                }

                CheckIfEverythingWasLoaded();
                return;
            }

            DestroyBasement();

            string basementName = Configurations.FarmAssetConfiguration.GetPlatformPrefabName(buildingData.XExtent, buildingData.YExtent);

            // A footprint below the minimum size needs no basement, so the basement counts as
            // loaded. The size is not recorded, so the next update of the same size goes through
            // this path again.
            if (basementName == null)
            {
                loadingStatus |= BuildingLoadingStatus.BasementWasLoaded;
                CheckIfEverythingWasLoaded();
                return;
            }

            // Records the requested size and name before the call, so a late callback for an
            // earlier basement is ignored.
            loadingStatus &= ~BuildingLoadingStatus.BasementWasLoaded;
            spawnedBasementSize.x = buildingData.XExtent;
            spawnedBasementSize.y = buildingData.YExtent;
            currentBasementAssetName = basementName;

            AssetBundleService.Get<GameObject>(basementName).Then(OnBasementWasLoaded, (ex) =>
            {
                GGLog.LogWarning($"Can't load basement asset '{basementName}'. Check your asset bundle assignments. \nException: {ex}", LogMessageType.Assets);
            });
        }

        public void UpdateProduction(ProductionData productionData)
        {
            this.ProductionData = productionData;
            // A null production becomes state None with an empty visual name. The data is stored
            // even when no building is loaded yet, and OnBuildingWasLoaded applies it later.
            var currentProductionState = productionData?.ProductionState ?? ProductionState.None;
            var currentRecipeVisualName = productionData == null ? string.Empty : productionData.RecipeVisualName;

            if (this.BuildingComponent != null)
            {
                this.BuildingComponent.SetState(currentProductionState, currentRecipeVisualName);
            }
        }

        public bool UpdateState()
        {
            if (this.ProductionData != null && this.BuildingComponent != null)
            {
                // Returns whatever SetState reports, and returns false when either the production
                // data or the building is missing.
                return this.BuildingComponent.SetState(this.ProductionData.ProductionState);
            }

            return false;
        }

        /// <summary>
        /// Repeats Initialize's footprint math using the stored extents. Because UpdateRotation and
        /// RefreshIndicatorPosition dereference BuildingComponent, the building must already be
        /// loaded.
        /// </summary>
        public void UpdatePosition(IntVector2 newPosition, bool isRotated)
        {
            int xExtent = this.BuildingData.XExtent;
            int yExtent = this.BuildingData.YExtent;

            this.size = isRotated ? new Vector3(yExtent, xExtent, 3) : new Vector3(xExtent, yExtent, 3);
            this.transform.localRotation = isRotated ? mirrorQuaternion : Quaternion.identity;
            this.position = new Vector3(newPosition.x + 1, newPosition.y + 1, 0);

            RefreshFocusPosition();
            UpdateRotation();
            RefreshIndicatorPosition();
        }

        /// <summary>
        /// Flags combine with OR. AllAssetsWereLoaded (3) is reached only when both bits are set.
        /// </summary>
        [Flags]
        private enum BuildingLoadingStatus
        {
            NothingWasLoaded = 0,
            BasementWasLoaded = 1,
            BuildingWasLoaded = 2,
            AllAssetsWereLoaded = BasementWasLoaded | BuildingWasLoaded
        }

        #endregion

        public void SetGroundVisibility(bool isVisible)
        {
            this.groundIndicator.enabled = isVisible;
        }

        /// <summary>
        /// The fence's z sign follows the rotation: non-negative when rotated and non-positive when
        /// not. Example: a z of -0.5 on a rotated building becomes 0.5. After that, the component's
        /// own UpdateRotation runs.
        /// </summary>
        private void UpdateRotation()
        {
            // Adjust the fences offset so it always follows the mirrored building
            if (this.BuildingComponent.FenceRenderer != null)
            {
                Vector3 fenceOffset = BuildingComponent.FenceRenderer.transform.localPosition;
                if ((this.BuildingData.IsRotated && fenceOffset.z < 0) || (!this.BuildingData.IsRotated && fenceOffset.z > 0))
                {
                    fenceOffset.z *= -1;
                    this.BuildingComponent.FenceRenderer.transform.localPosition = fenceOffset;
                }
            }

            this.BuildingComponent.UpdateRotation(BuildingData.IsRotated);
        }

        private void OnRecipeOverlayChanged()
        {
            this.ApplySortingGroups();
        }

        public bool IsNameActivated => true;
        public string NameTextId => BuildingData != null ? BuildingData.LocaKey : string.Empty;

        public IContextMenuNamedObjectSublineMode SublineMode
        {
            get
            {
                if (BuildingData == null)
                    return IContextMenuNamedObjectSublineMode.None;

                // Decorations show their happiness value in the context-menu subline; all other
                // categories show the level.
                return BuildingData.ShopCategory == shopCategoryType.decorations ?
                    IContextMenuNamedObjectSublineMode.Happiness :
                    IContextMenuNamedObjectSublineMode.Level;
            }
        }
        /// <summary>
        /// Formatted with zero decimals, and "0" when there is no data, matching SublineMode's
        /// choice.
        /// </summary>
        public string SublineValue => BuildingData == null ?
                                            "0" :
                                            (
                                               BuildingData.ShopCategory == shopCategoryType.decorations ?
                                               Localize.Number(BuildingData.Happiness, 0) :
                                               Localize.Number(BuildingData.Level, 0)
                                            );
    }
}
