/*
 * Drives a building's sprite, its optional fence and a production overlay that is loaded per
 * recipe and production step. SetState narrows an incoming production state to the building's
 * visual steps with ClampProduction. It then either only updates the animator or loads an overlay
 * prefab through AssetBundleService, and OnOverlayLoaded replaces the old overlay, takes over its
 * AnimatorComponent and raises OverlayChanged. Start layers building, overlay and fence at sorting
 * orders 10, 20 and 30, and it caches the parent SortingGroup that GetRelevantSortingGroup
 * returns.
 */
using JetBrains.Annotations;
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace PELSALIA.AoK
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Collider2D))]
    public class BuildingComponent : MonoBehaviour, ISortingGroupProvider
    {
        [SerializeField]
        [NotNull]
        public SpriteRenderer spriteRenderer;

        [SerializeField]
        public SpriteRenderer fenceRenderer;

        [SerializeField]
        [NotNull]
        public SortingGroup spriteSortingGroup;

        [SerializeField]
        public SortingGroup fenceSortingGroup;

        /// <summary>
        /// Number of distinct overlay graphics; ClampProduction maps every incoming state onto
        /// these steps.
        /// </summary>
        [Header("Production")]
        [Tooltip("The visual steps of the production")]
        [SerializeField]
        [Range(0, 3)]
        public int ProductionSteps;

        /// <summary>
        /// Replaced by the overlay's AnimatorComponent each time an overlay loads, so it becomes
        /// null when the loaded prefab has none.
        /// </summary>
        [SerializeField]
        public AnimatorComponent Animator;

        public ProductionState ProductionState
        {
            get;
            private set;
        }

        /// <summary>
        /// Set only by the two-argument SetState; while it is null or empty, state changes remove
        /// the overlay instead of loading one.
        /// </summary>
        private string RecipeName;
        private GameObject currentOverlay;

        private IPromise<GameObject> recipePromise;
        /// <summary>
        /// Clamped state whose overlay was last requested; UpdateGraphic uses it to skip a reload
        /// of the same step, and RemoveRecipeGraphic resets it to None.
        /// </summary>
        private ProductionState lastLoadedState;

        public event Action OverlayChanged;

        public void Start()
        {
            spriteRenderer.sortingOrder = 10;
            spriteSortingGroup.sortingOrder = 10;
            if (fenceRenderer != null)
            {
                fenceRenderer.sortingOrder = 30;
                if (fenceSortingGroup == null)
                {
                    fenceSortingGroup = fenceRenderer.gameObject.GetComponent<SortingGroup>();
                    if (fenceSortingGroup == null)
                    {
                        fenceSortingGroup = fenceRenderer.gameObject.AddComponent<SortingGroup>();
                    }
                }

                fenceSortingGroup.sortingOrder = 30;
                // Passing worldPositionStays true keeps the fence where it is on screen while
                // making it a sibling of the building, which is why OnDestroy destroys it
                // separately.
                fenceRenderer.transform.SetParent(spriteRenderer.transform.parent, true);
            }

            cachedParentSortingGroup = transform.parent.GetComponent<SortingGroup>();
        }

        public void OnDestroy()
        {
            RemoveRecipeGraphic();
            if (recipePromise != null)
            {
                recipePromise.Clear();
            }

            if (fenceRenderer != null)
            {
                Destroy(fenceRenderer.gameObject);
            }
        }

        public SpriteRenderer Renderer
        {
            get { return spriteRenderer; }
        }

        public SpriteRenderer FenceRenderer
        {
            get { return fenceRenderer; }
        }

        /// <summary>
        /// Returns false only when the state is unchanged. ProductionState stores the unclamped
        /// value, while overlays are chosen by the clamped one. Example with ProductionSteps 2:
        /// going from Started to Half clamps Half to Started, which equals the current state, so
        /// only the animator is told Half and no asset loads.
        /// </summary>
        public bool SetState(ProductionState productionState)
        {
            if (ProductionState == productionState)
            {
                return false;
            }

            var clampProduction = ClampProduction(productionState);

            if (ProductionState == clampProduction)
            {
                ProductionState = productionState;
                UpdateAnimation();
                return true;
            }

            // A different clamped state takes the overlay path; if it matches lastLoadedState
            // anyway, UpdateGraphic only refreshes the animation.
            ProductionState = productionState;

            if (!string.IsNullOrEmpty(RecipeName))
            {
                UpdateRecipeGraphic(clampProduction);
            }
            else
            {
                RemoveRecipeGraphic();
            }

            return true;
        }

        private void UpdateRecipeGraphic(ProductionState clampProduction)
        {
            UpdateGraphic(clampProduction);
        }

        private void UpdateGraphic(ProductionState clampProduction)
        {
            // A clamped None leaves the current overlay and animation as they are.
            if (clampProduction != ProductionState.None)
            {
                if (clampProduction != lastLoadedState)
                {
                    lastLoadedState = clampProduction;
                    // The key is the recipe name plus the clamped state's suffix. lastLoadedState
                    // is set before the load completes, so repeated calls for the same step start
                    // no second load.
                    recipePromise = AssetBundleService.Get<GameObject>(RecipeName + clampProduction.GetAssetSuffix())
                        .Then(OnOverlayLoaded, ex =>
                            {
                                GGLog.LogError($"Can't update recipe graphics, {ex}", LogMessageType.Assets);
                            });
                }
                else
                {
                    UpdateAnimation();
                }
            }
        }

        private void UpdateAnimation()
        {
            UpdateAnimation(ProductionState);
        }

        private void UpdateAnimation(ProductionState productionState)
        {
            if (Animator != null)
            {
                Animator.SetAnimationValue(productionState);
            }
        }

        /// <summary>
        /// Zero steps give None, one step turns every state but None into Started, two steps fold
        /// Half into Started, and three or any other value keep the state.
        /// </summary>
        private ProductionState ClampProduction(ProductionState productionState)
        {
            switch (ProductionSteps)
            {
                case 0:
                    return ProductionState.None;
                case 1:
                    if (productionState == ProductionState.None)
                    {
                        return productionState;
                    }

                    return ProductionState.Started;
                case 2:
                    return productionState == ProductionState.Half ? ProductionState.Started : productionState;
            }

            return productionState;
        }

        public void SetState(ProductionState productionState, string recipeName)
        {
            RecipeName = recipeName;
            SetState(productionState);
        }

        private void RemoveRecipeGraphic()
        {
            if (currentOverlay != null)
            {
                Destroy(currentOverlay);
                currentOverlay = null;
                // Resetting lastLoadedState makes the next non-None state load an overlay again,
                // even for the step that was just shown.
                lastLoadedState = ProductionState.None;
            }
            else
            {
                // With no overlay there is nothing to destroy, so the current Animator is synced
                // to ProductionState instead.
                UpdateAnimation();
            }
        }

        private void OnOverlayLoaded(GameObject asset)
        {
            // The previous overlay is removed first, so at most one instance lives beside the
            // building; the new one is created under the building's parent rather than under the
            // building.
            RemoveRecipeGraphic();
            currentOverlay = Instantiate(asset, transform.parent, false);
            if (currentOverlay != null)
            {
                var position = currentOverlay.transform.localPosition;
                currentOverlay.transform.localPosition = position;
                var sortingGroup = currentOverlay.GetComponent<SortingGroup>();
                Animator = currentOverlay.GetComponent<AnimatorComponent>();
                if (sortingGroup == null)
                {
                    sortingGroup = currentOverlay.AddComponent<SortingGroup>();
                }

                // Order 20 places the overlay between the building at 10 and the fence at 30.
                sortingGroup.sortingOrder = 20;
                UpdateAnimation();
            }

            OverlayChanged.Dispatch();
        }

        public void UpdateRotation(bool isRotated)
        {
            AdjustZValueForRecipeGraphic(isRotated);
        }

        private void AdjustZValueForRecipeGraphic(bool isRotated)
        {
            if (currentOverlay != null)
            {
                var position = currentOverlay.transform.localPosition;

                // Keeps the overlay's local z non-negative when rotated and non-positive otherwise
                // by flipping its sign. For example, z -0.5 with isRotated true becomes 0.5, while
                // 0.5 stays as it is.
                if ((isRotated && position.z < 0) || (!isRotated && position.z > 0))
                {
                    position.z *= -1f;
                    currentOverlay.transform.localPosition = position;
                }
            }
        }

        [SerializeField]
        [Header("Chimney")]
        public ChimneySmokeType ChimneySmoke;

        [SerializeField]
        public Vector3 ChimneyPositionOffset;

        private SortingGroup cachedParentSortingGroup;

        /// <summary>
        /// Returns the parent's SortingGroup cached in Start, not the building's own
        /// spriteSortingGroup; it is null before Start or when the parent has none.
        /// </summary>
        public SortingGroup GetRelevantSortingGroup()
        {
            return cachedParentSortingGroup;
        }
    }
}
