/*
 * Shows a draggable, pulsing preview of a building on the isometric grid while it is placed or
 * moved, and reports where it sits. SetBuilding sets the footprint, rotation and tile position,
 * then loads the matching prefab asynchronously. OnAssetLoaded attaches that prefab as a child and
 * caches its renderers so Update can pulse their alpha. The drag handlers and OnRotationChanged
 * snap the footprint into the unlocked expansion area and raise OnPositionChanged only when the
 * tile actually changes. OnDisable clears the loaded-asset cache and destroys the child, so the
 * next SetBuilding reloads the prefab.
 */
using PELSALIA.AoK.Generated.Balancing;
using IsoTools;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

namespace PELSALIA.AoK
{
    public sealed class GhostBuilding : IsoObject, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// From OnDrag and OnRotationChanged this carries tilePosition minus one on each axis,
        /// which is the same start-tile form SetBuilding receives, together with the current
        /// rotation.
        /// </summary>
        public event Action<Vector2, bool> OnPositionChanged;

        /// <summary>
        /// Multiplied by each building extent to size the indicator sprite to the footprint. For
        /// example, an xExtent of 3 gives an x scale of 46.98.
        /// </summary>
        [SerializeField] private float spriteScaleFactor = 15.66f;

        [Header("Placement indicator")]
        [SerializeField] private SpriteRenderer placeableIndicator;
        [SerializeField] private Sprite PlacementValidSprite;
        [SerializeField] private Sprite placementInvalidSprite;
        [SerializeField] private SortingGroup buildingSortingGroup;

        [Header("Selected animation")]
        [SerializeField] private float minFadeOut = 0.5f;
        [SerializeField] private float maxFadeIn = 1f;
        [SerializeField] private float fadeSpeed = 0.1f;

        /// <summary>
        /// This is a distance in screen pixels. A drag that lands within it of a screen edge pans
        /// the camera by moveStep.
        /// </summary>
        [SerializeField] private float edgeDistanceToMove = 50f;
        [SerializeField] private float moveStep = 2.0f;

        private readonly MeshRenderer[] renderers3D = Array.Empty<MeshRenderer>();
        private BuildingComponent buildingComponent;
        private SpriteRenderer assetSpriteRenderer;
        private SpriteRenderer assetSpriteRendererFence;
        private Vector3 dragPointOffset;
        /// <summary>
        /// A value of -1 means no prefab is loaded. Together with the next two fields it lets
        /// SetBuilding skip reloading an unchanged asset.
        /// </summary>
        private int currentLoadedBuildingTypeId = -1;
        private BuildingState currentLoadedState;
        private bool currentLoadedStateRanOut;
        private bool currentIsRotated;
        private readonly Quaternion mirrorQuaternion = Quaternion.Euler(0,180,0);
        /// <summary>
        /// One color is shared by the building sprite, the fence and any mesh renderers, so all of
        /// them pulse in step.
        /// </summary>
        private Color cachedColor;
        private bool isFadingOut;

        /// <summary>
        /// Sorting order 50 applies to the whole ghost. Inside it, the indicator uses 50, the fence
        /// 30 and the building sprite 10.
        /// </summary>
        protected override void Awake()
        {
            if (buildingSortingGroup != null)
            {
                buildingSortingGroup.sortingOrder = 50;
            }
        }

        /// <summary>
        /// The cache is reset here so that a re-enabled ghost cannot skip loading because of a
        /// stale type or state match.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            currentLoadedBuildingTypeId = -1;
            currentLoadedState = BuildingState.None;
            currentLoadedStateRanOut = false;
            currentIsRotated = false;
            if(buildingComponent != null)
            {
                Destroy(buildingComponent.gameObject);
            }
        }

        /// <summary>
        /// Alpha eases toward one bound and flips direction once it is within 0.01 of that bound.
        /// For example, with fadeSpeed 0.1 at 60 fps the factor is about 0.0017, so alpha moves
        /// from 1 toward 0.5 by under 0.001 per frame. Nothing pulses until a prefab with a
        /// BuildingComponent has loaded.
        /// </summary>
        private void Update()
        {
            if (assetSpriteRenderer != null)
            {
                if (isFadingOut)
                {
                    cachedColor.a = Mathf.Lerp(cachedColor.a, minFadeOut, fadeSpeed * Time.deltaTime);
                    isFadingOut = cachedColor.a - minFadeOut > 0.01f;
                }
                else
                {
                    cachedColor.a = Mathf.Lerp(cachedColor.a, maxFadeIn, fadeSpeed * Time.deltaTime);
                    isFadingOut = maxFadeIn - cachedColor.a < 0.01f;
                }
                assetSpriteRenderer.color = cachedColor;
                if(assetSpriteRendererFence != null)
                {
                    assetSpriteRendererFence.color = cachedColor;
                }

                if (renderers3D != null)
                {
                    for (var i = 0; i < renderers3D.Length; i++)
                    {
                        renderers3D[i].material.color = cachedColor;
                    }
                }
            }
        }

        public void SetBuilding(buildingType buildingType, int stageId, BuildingData buildingData, Vector2 tileStartPosition, bool startRotation)
        {
            // A building that already exists keeps its saved rotation. startRotation is used only
            // when buildingData is null.
            currentIsRotated = buildingData?.IsRotated ?? startRotation;
            // Sizes are extents minus one, and rotation swaps the axes. For example, a building
            // with extents 3 by 2, rotated, gets sizeX 1 and sizeY 2.
            sizeX = currentIsRotated ? buildingType.yExtent-1 : buildingType.xExtent-1;
            sizeY = currentIsRotated ? buildingType.xExtent-1 : buildingType.yExtent-1;
            transform.localRotation = currentIsRotated ? mirrorQuaternion : Quaternion.identity;
            // tilePosition is the start tile plus one on each axis. For example, a start of (4,5)
            // gives (5,6). Later code subtracts the one again before it reports or clamps.
            tilePosition = new Vector3(tileStartPosition.x + 1, tileStartPosition.y + 1, tilePositionZ);
            placeableIndicator.sortingOrder = 50;
            // The scale uses the unrotated extents. For a rotated building the indicator is
            // flipped by UpdatePlaceableRotation instead of being rescaled.
            placeableIndicator.transform.localScale = new Vector3(buildingType.xExtent * spriteScaleFactor, buildingType.yExtent * spriteScaleFactor, 0);
            UpdatePlaceableRotation();

            // Reloading is skipped only for an existing building whose type, state and ran-out
            // flag match what is already loaded. A new building (null buildingData) always
            // reloads. Size, rotation and position have already been updated above in either case.
            if (buildingData != null && currentLoadedBuildingTypeId == buildingType.id && currentLoadedState == buildingData.BuildingState && currentLoadedStateRanOut == buildingData.StateRanOut)
            {
                return;
            }

            if (buildingComponent != null)
            {
                // Destroys the instantiated child object before the new asset loads.
                Destroy(buildingComponent.gameObject);
            }

            currentLoadedBuildingTypeId = buildingType.id;
            string prefabName;
            if (buildingData != null)
            {
                currentLoadedState = buildingData.BuildingState;
                currentLoadedStateRanOut = buildingData.StateRanOut;

                // While a building is being constructed or upgraded, scaffolding chosen by
                // footprint and ran-out flag is shown instead of the building art.
                if (buildingData.BuildingState == BuildingState.Constructing || buildingData.BuildingState == BuildingState.Upgrading)
                {
                    prefabName = Configurations.FarmAssetConfiguration.GetScaffolding(buildingData.XExtent, buildingData.YExtent, buildingData.StateRanOut);
                }
                else
                {
                    prefabName = FarmAssetConfiguration.GetBuildingPrefabName(buildingData.Name, buildingData.VisualLevel);
                }
            }
            else
            {
                currentLoadedState = BuildingState.Idle;
                currentLoadedStateRanOut = false;
                // stageId is 1-based. For example, stageId 2 reads stage[1], and when that stage
                // has no visual level the value 2 itself is used.
                var visualLevel = (buildingType.stage[stageId - 1].visualLevelSpecified) ? buildingType.stage[stageId - 1].visualLevel : stageId;
                prefabName = FarmAssetConfiguration.GetBuildingPrefabName(buildingType.name, visualLevel);
            }

            // Loading is asynchronous, so until OnAssetLoaded runs there is no child and Update
            // does nothing. A failed load is only logged.
            AssetBundleService.Get<GameObject>(prefabName)
                .Then(OnAssetLoaded,
                ex => { GGLog.LogError("Can't load ghost building, " + ex, LogMessageType.Assets); });

            // Raised at once with the stored tilePosition, without waiting for the asset.
            OnPositionChanged?.Dispatch(tilePosition, currentIsRotated);
        }

        private void UpdatePlaceableRotation()
        {
            if(placeableIndicator != null)
            {
                var rot = placeableIndicator.transform.localRotation.eulerAngles;
                // The indicator is tilted 60 degrees about x. The sign flips when the ghost is
                // mirrored about y, so the tilt still faces the camera.
                rot.x = currentIsRotated ? -60 : 60;
                placeableIndicator.transform.localRotation = Quaternion.Euler(rot);
            }
        }

        private void OnAssetLoaded(GameObject asset)
        {
            // The prefab is instantiated under the ghost with its local transform kept. If it has
            // no BuildingComponent, no renderers are cached and no pulsing happens.
            buildingComponent = Instantiate(asset, transform, false).GetComponent<BuildingComponent>();
            if(buildingComponent != null)
            {
                assetSpriteRendererFence = buildingComponent.FenceRenderer;
                if(assetSpriteRendererFence != null)
                {
                    assetSpriteRendererFence.sortingOrder = 30;
                }
                assetSpriteRenderer = buildingComponent.Renderer;
                assetSpriteRenderer.sortingOrder = 10;
                // The pulse starts from the prefab's own color and alpha.
                cachedColor = assetSpriteRenderer.color;
                // currentIsRotated is read here, so a rotation that happens while the asset is
                // loading is still applied.
                buildingComponent.UpdateRotation(currentIsRotated);
            }
        }


        /// <summary>
        /// Swaps the indicator between its valid and invalid sprites, then reapplies the tilt for
        /// the current rotation.
        /// </summary>
        public void OnPlaceableChanged(bool isPlaceable)
        {
            if(placeableIndicator != null)
            {
                placeableIndicator.sprite = isPlaceable ? PlacementValidSprite : placementInvalidSprite;
                UpdatePlaceableRotation();
            }
        }

        public void OnRotationChanged(bool isRotated)
        {
            // A repeated rotation value is ignored. Otherwise the size swap below would run twice
            // and undo itself.
            if(currentIsRotated == isRotated)
            {
                return;
            }

            currentIsRotated = isRotated;
            var tmp = sizeX;
            sizeX = sizeY;
            sizeY = tmp;
            transform.localRotation = currentIsRotated ? mirrorQuaternion : Quaternion.identity;
            // The query uses start-tile coordinates and full extents (size plus one), and the
            // answer is shifted back by one. For example, tilePosition (5,6) with new sizes (1,2)
            // queries (4,5) with a 2 by 3 footprint.
            var newTilePos = tilePosition;
            
            // the rotation change can result in position that isn't in visible grid
            var closestPoint = ExpansionService.GetClosestPointInUnlockedExpansion(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarm.FarmType,
                (int) tilePosition.x - 1, (int) tilePosition.y - 1, (int) sizeX+1, (int) sizeY+1);
            newTilePos.x = closestPoint.x + 1;
            newTilePos.y = closestPoint.y + 1;

            UpdatePlaceableRotation();
            // The child may not exist yet if the asset is still loading.
            if (buildingComponent != null)
            {
                buildingComponent.UpdateRotation(currentIsRotated);
            }

            // An event is raised only when clamping moved the ghost. A rotation that fits in place
            // raises nothing here.
            if(!Mathf.Approximately(tilePosition.x, newTilePos.x) || !Mathf.Approximately(tilePosition.y, newTilePos.y))
            {
                tilePosition = newTilePos;
                newTilePos.x--;
                newTilePos.y--;
                OnPositionChanged?.Dispatch(newTilePos, currentIsRotated);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The pointer's screen point is mapped into iso space, then the grab offset is removed
            // so the ghost keeps the same point under the finger.
            var dragWorldPosition = IsoWorld.Instance.ScreenToIso(CameraService.MainCamera.ScreenToWorldPoint(eventData.position)) - dragPointOffset;
            var newTilePos = tilePosition;
            // Casting to int truncates toward zero, so the ghost moves in whole tiles.
            var closestPoint = ExpansionService.GetClosestPointInUnlockedExpansion(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarm.FarmType,
                (int)dragWorldPosition.x-1, (int)dragWorldPosition.y-1, (int)sizeX+1, (int)sizeY+1);
            newTilePos.x = closestPoint.x + 1;
            newTilePos.y = closestPoint.y + 1;
            if(!Mathf.Approximately(tilePosition.x, newTilePos.x) || !Mathf.Approximately(tilePosition.y, newTilePos.y))
            {
                tilePosition = newTilePos;
                newTilePos.x--;
                newTilePos.y--;
                OnPositionChanged?.Dispatch(newTilePos, currentIsRotated);
                
                // The middle of the footprint, not its corner, is tested against the screen edges.
                var positionToFocus = tilePosition;
                positionToFocus.x += sizeX * 0.5f;
                positionToFocus.y += sizeY * 0.5f;

                // Runs only when the tile changed, so edge panning happens once per tile step, not
                // every frame.
                HandleEdgeDragging(CameraService.MainCamera.WorldToScreenPoint(IsoWorld.Instance.IsoToScreen(positionToFocus)));
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Records where inside the ghost the drag began, in iso units, for OnDrag to subtract.
            dragPointOffset = (IsoWorld.Instance.ScreenToIso(CameraService.MainCamera.ScreenToWorldPoint(eventData.position)) - tilePosition);
            // Camera input stays off for the whole drag so the drag moves the ghost rather than
            // the map. OnEndDrag turns it back on.
            CameraService.MainCamera.IsHandlingInput = false;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            CameraService.MainCamera.IsHandlingInput = true;
        }

        /// <summary>
        /// Each axis is checked on its own, so a corner pans diagonally. For example, at a width of
        /// 1920 with a 50 pixel margin, x 1880 exceeds 1870 and pans right by moveStep.
        /// </summary>
        private void HandleEdgeDragging(Vector2 vector2)
        {
            if (vector2.x < edgeDistanceToMove)
            {
                CameraService.MainCamera.Translate(-moveStep, 0);
            }

            if (vector2.x > Screen.width -  edgeDistanceToMove)
            {
                CameraService.MainCamera.Translate(moveStep, 0);
            }

            if (vector2.y < edgeDistanceToMove)
            {
                CameraService.MainCamera.Translate(0, - moveStep);
            }

            if (vector2.y > Screen.height -  edgeDistanceToMove)
            {
                CameraService.MainCamera.Translate(0, moveStep);
            }
        }
    }
}
