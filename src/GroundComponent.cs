/*
 * Shows one farm ground tile in one of two states. A locked tile can carry a sale sign when
 * unlockable, and an unlocked tile can show a grid overlay. Taps on the tile or on its indicator
 * raise ExpansionTapped with the tile id. Initialize sets size and position and applies SetLock
 * before SetUnlockable, because the latter acts only on a locked tile, and then starts loading the
 * grid sprite for the tile size. The grid renderer is shared: it holds the sale sign at sorting
 * order 30 while locked and the grid sprite at 15 when unlocked and visible.
 */
using System;
using IsoTools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

namespace PELSALIA.AoK
{
    [RequireComponent(typeof(IsoObject))]
    public class GroundComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IIndicatorObject
    {
        [SerializeField]
        private SpriteRenderer groundRenderer;

        [SerializeField]
        private SpriteRenderer gridRenderer;

        [SerializeField]
        private SortingGroup groundSortingGroup;

        [SerializeField]
        private SortingGroup gridSortingGroup;

        [SerializeField]
        private PolygonCollider2D groundCollider;

        [SerializeField]
        private IsoObject isoObject;

        [SerializeField]
        private Sprite Ground;
        
        [SerializeField]
        private Sprite ExpansionSign;  
        
        [SerializeField]
        private Vector3 indicatorOffset;

        public event Action<int> ExpansionTapped;

        /// <summary>
        /// Passed to ExpansionTapped; set in Initialize.
        /// </summary>
        private int id;

        public bool IsLocked
        {
            get;
            private set;
        }

        private bool IsRotated;

        /// <summary>
        /// PlaceSign uses this as the sign's fallback y while gridAsset is still null.
        /// </summary>
        public const float TileSizeHalf = 4.5f;

        private static readonly Quaternion mirrorQuaternion = Quaternion.Euler(0, 180f, 0);
        private static readonly Vector3 lockedScale = new Vector3(1, 1, 1);
        private static readonly Vector3 unlockedScale = new Vector3(1.2f, 1.2f, 1);
        private static readonly Color kDefaultTintColor = Color.white;

        public void Initialize(int groundId, Vector3 size, Vector3 position, bool isLocked, bool isUnlockable, int variation, bool isRotated)
        {
            id = groundId;
           
            isoObject.size = size;
            isoObject.position = position;
            IsRotated = isRotated;
            if (gridRenderer != null)
            {
                gridRenderer.enabled = false;
            }

            SetLock(isLocked);
            SetUnlockable(isUnlockable);

            var assetKey = FarmAssetConfiguration.GetGridSpriteName(size.x, size.y);
            // The grid sprite arrives later. Until then gridAsset is null, so PlaceSign falls back
            // to (0, TileSizeHalf) and SetGridVisibility enables a renderer with no sprite.
            AssetBundleService.Get<Sprite>(assetKey).Then(OnGridAssetLoaded, null);
        }

        private IsoInputHandler inputHandler;
        private Sprite gridAsset;
        private Sprite saleSignAsset;

        private void Awake()
        {
            // Pointer events and OnIndicatorTapped both go through this handler, and its tap
            // action raises ExpansionTapped with the id.
            this.inputHandler = new IsoInputHandler(this.StartCoroutine, this.StopCoroutine)
            {
                TapAction = TapAction,
            };

            if (groundSortingGroup != null)
            {
                groundSortingGroup.sortingOrder = 10;
            }

            if (gridSortingGroup != null)
            {
                gridSortingGroup.sortingOrder = 15;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this.inputHandler.HandlePointerDown(eventData, CameraService.MainCamera.CameraPosition);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this.inputHandler.HandlePointerUp();
        }

        private void TapAction()
        {
            ExpansionTapped.Dispatch(id);
        }

        private void OnGridAssetLoaded(Sprite sprite)
        {
            gridAsset = sprite;
        }

        public void SetLock(bool newIsLocked)
        {
            // Falls back to this object's own transform when no ground renderer is assigned.
            var groundRendererTransform = groundRenderer != null ? groundRenderer.transform : transform;
            this.IsLocked = newIsLocked;
            if (newIsLocked)
            {
                isoObject.enabled = true;
                groundCollider.enabled = true;

                groundRendererTransform.localScale = lockedScale;
                // Only a locked tile on a rotated farm is mirrored about Y; unlocking resets the
                // rotation to identity.
                if (IsRotated)
                {
                    groundRendererTransform.localRotation = mirrorQuaternion;
                }

                if (groundSortingGroup != null)
                {
                    groundSortingGroup.sortingOrder = 30;
                }
            }
            else
            {
                isoObject.enabled = false;
                groundCollider.enabled = false;
                // With the IsoObject disabled, the renderer is placed by hand at its iso position
                // converted through IsoToScreen and then passed through Vec3ChangeZ(3000), and it
                // is scaled to 1.2.
                groundRendererTransform.position = ((Vector3)isoObject.isoWorld.IsoToScreen(isoObject.position)).Vec3ChangeZ(3000);
                groundRendererTransform.localRotation = Quaternion.identity;
                groundRendererTransform.localScale = unlockedScale;
                if (gridRenderer != null)
                {
                    gridRenderer.enabled = false;
                    gridRenderer.sprite = null;
                }

                if (groundRenderer != null)
                {
                    groundRenderer.sprite = Ground;
                    groundRenderer.color = kDefaultTintColor;
                }

                if (groundSortingGroup != null)
                {
                    groundSortingGroup.sortingOrder = 10;
                }
            }
        }

        public void SetUnlockable(bool isUnlockable)
        {
            // Does nothing on an unlocked tile, so calling it after SetLock(false) leaves the
            // plain ground unchanged.
            if (IsLocked)
            {
                if (isUnlockable)
                {
                    if (groundRenderer != null)
                    {
                        groundRenderer.color = kDefaultTintColor;
                    }

                    if (saleSignAsset == null)
                    {
                        // The sign sprite is taken from the serialized ExpansionSign once and
                        // reused after that.
                        saleSignAsset =  ExpansionSign;
                    }

                    PlaceSign();
                }
                else
                {
                    if (groundRenderer != null)
                    {
                        groundRenderer.color = Configurations.FarmAssetConfiguration.ExpansionGreyOutColor;
                    }

                    if (gridRenderer != null)
                    {
                        gridRenderer.enabled = false;
                        gridRenderer.sprite = null;
                    }
                }
            }
        }

        private void PlaceSign()
        {
            if (gridRenderer == null)
            {
                return;
            }

            gridRenderer.sprite = saleSignAsset;
            if (gridSortingGroup != null)
            {
                gridSortingGroup.sortingOrder = 30;
            }

            var gridRendererTransform = gridRenderer.transform;
            // The sign is centred on the grid sprite's bounds, with a local z of 0.2 when rotated
            // and -0.2 otherwise; for example, an unloaded grid on an unrotated tile gives (0,
            // 4.5, -0.2).
            var center = gridAsset != null ? gridAsset.bounds.center : new Vector3(0f, TileSizeHalf,0);
            if (IsRotated)
            {
                gridRendererTransform.localRotation = mirrorQuaternion;
                gridRendererTransform.localPosition = new Vector3(center.x, center.y, 0.2f);
            }
            else
            {
                gridRendererTransform.localRotation = Quaternion.identity;
                gridRendererTransform.localPosition = new Vector3(center.x, center.y, -0.2f);
            }
            gridRenderer.enabled = true;
        }

        public void SetGridVisibility(bool isVisible)
        {
            // Only unlocked tiles show a grid, so a locked tile's sign or hidden renderer is left
            // untouched.
            if (gridRenderer != null && !IsLocked)
            {
                // Swaps from the sign back to the grid sprite only when needed, resetting its
                // local position and restoring sorting order 15.
                if (isVisible && gridRenderer.sprite != gridAsset)
                {
                    gridRenderer.sprite = gridAsset;
                    gridRenderer.transform.localPosition = Vector3.zero;
                    if (gridSortingGroup != null)
                    {
                        gridSortingGroup.sortingOrder = 15;
                    }
                }
                gridRenderer.enabled = isVisible;
            }
        }

        public void OnIndicatorTapped()
        {
            // Does nothing before Awake has created the handler.
            this.inputHandler?.TriggerTapAction();
        }

        public Vector3 IndicatorPosition => transform.position + indicatorOffset;
    }
}
