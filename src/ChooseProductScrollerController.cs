/*
 * Drives the paged product chooser: it fills cells through the scroller base class, keeps at most
 * one selected entry, moves a highlight object onto the selected item and enables the previous and
 * next page buttons. Init must run first, because it stores the click callback, subscribes to the
 * buttons and scroller events and remembers the highlighter's original parent. Clicking a locked
 * item only shows a tooltip naming the level needed; clicking an unlocked item toggles selection
 * and passes the new selection, or null after a deselect, to the callback. A selection change goes
 * from SelectData through UpdateEntry to the view's ItemSelected and on to SetHighlight.
 */
using System;
using UnityEngine;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using EnhancedUI.EnhancedScroller;

namespace PELSALIA.AoK
{
    [Serializable]
    public class ChooseProductScrollerController : AEnhancedScrollerController<ChooseProductCellView, ChooseProductCellData>
    {
        /// <summary>
        /// Vertical offset passed to the tooltip service; kMainProductIndex marks the first product
        /// of a recipe as its main product.
        /// </summary>
        private const int kDefaultTooltipHeightOffset = 100;
        private const int kMainProductIndex = 0;

        [SerializeField]
        private InteractableWidget previousPageButton;
        [SerializeField]
        private InteractableWidget nextPageButton;

        [SerializeField]
        private GameObject imageHighlighter = null;
        [SerializeField]
        private PreviewImageWidget[] highlightImages;

        [SerializeField]
        private Canvas scrollViewCanvas = null;

        [SerializeField]
        private float highlighterOffsetY = 0;

        private Transform defaultHighlighterParent;
        /// <summary>
        /// Index of the cell (page) that holds the highlight, or -1 when none does; it decides
        /// whether a recycled view shows the highlighter.
        /// </summary>
        private int highlightedCellIndex = -1;

        private ChooseProductCellData SelectedCellData { get; set; }
        private Action<ChooseProductCellData> ItemClickedHandler;

        /// <summary>
        /// Handlers are assigned rather than added, so a view that is set up again still reports to
        /// this controller exactly once.
        /// </summary>
        protected override void SetAdditionalDataToView(ChooseProductCellView cellView)
        {
            cellView.ItemClicked = OnItemClicked;
            cellView.ItemSelected = OnItemSelected;
            cellView.ItemDeselected = OnItemDeselected;
        }

        public void Init(Action<ChooseProductCellData> itemClickedHandler)
        {
            this.ItemClickedHandler = itemClickedHandler;

            if (previousPageButton.HasButton)
            {
                previousPageButton.AddButtonClickedListener(OnPreviousPageClicked);
            }

            if (nextPageButton.HasButton)
            {
                nextPageButton.AddButtonClickedListener(OnNextPageClicked);
            }

            scroller.scrollerSnapped += OnScrollerSnapped;
            scroller.cellViewVisibilityChanged += OnCellViewVisibilityChanged;

            // Remembered so that RemoveHighlight can move the highlighter back out of a cell view.
            defaultHighlighterParent = imageHighlighter.transform.parent;

            Init();
        }

        /// <summary>
        /// Cell views are recycled while scrolling and the highlighter sits inside one, so it is
        /// shown only when the now-visible view displays the highlighted cell index and hidden
        /// otherwise.
        /// </summary>
        private void OnCellViewVisibilityChanged(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellView)
        {
            if (cellView.active)
            {
                imageHighlighter.SetActive(cellView.cellIndex == highlightedCellIndex);
            }
        }

        /// <summary>
        /// Selecting the entry that is already selected (same ID) does nothing. Otherwise the
        /// previous entry is deselected, the scroller jumps to the new entry's page, and
        /// UpdateEntry refreshes it so that the view raises ItemSelected. The argument must not be
        /// null, because ChangePage reads its ID.
        /// </summary>
        public void SelectData(ChooseProductCellData data)
        {
            if (SelectedCellData != null)
            {
                if (SelectedCellData.IsSameDataSet(data))
                {
                    return;
                }

                DeSelectCurrentData();
            }

            SelectedCellData = data;
            ChangePage(data);

            this.SelectedCellData.IsSelected = true;
            UpdateEntry(this.SelectedCellData);
        }

        /// <summary>
        /// The entry is refreshed while SelectedCellData still refers to it, so a deselection
        /// reported back through OnItemDeselected can match it; the highlight is then also removed
        /// directly.
        /// </summary>
        public void DeSelectCurrentData()
        {
            if (SelectedCellData != null)
            {
                SelectedCellData.IsSelected = false;
                UpdateEntry(this.SelectedCellData);
                SelectedCellData = null;
                RemoveHighlight();
            }
        }

        private void OnItemClicked(ChooseProductCellData data, Vector3 position)
        {
            // Locked items never change the selection; a floating tooltip at the click position
            // states the requirement instead.
            if (data.LockStatus != ChooseProductCellData.LockReason.Unlocked)
            {
                recipeType recipe = BalancingDataModel.GetBalancingData<recipeType>(data.ID);

                string text;

                switch (data.LockStatus)
                {
                    case ChooseProductCellData.LockReason.LockedByBuildingLevel:
                        {
                            IContextMenuBuildingObject contextMenuBuilding = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;

                            // Without a clicked building that has data, the building-level
                            // requirement cannot be computed, and no tooltip is shown.
                            if (contextMenuBuilding?.BuildingData == null)
                            {
                                return;
                            }

                            int requiredLevel = GetRequiredLevelOfRecipe(recipe, contextMenuBuilding);
                            text = Localize.Text("floatingText_requBuildingLevel", Localize.Number(requiredLevel));
                            break;
                        }
                    // Covers LockedByPlayerLevel and shows the recipe's required player level.
                    default:
                        {
                            text = Localize.Text("floatingText_levelCap", Localize.Number(recipe.requLevel));
                            break;
                        }
                }

                TooltipService.DropTooltip(text, position, FarmSpaceType.Screenspace, kDefaultTooltipHeightOffset);

                return;
            }

            // Clicking the selected item again deselects it; the handler then receives null,
            // because DeSelectCurrentData has already cleared SelectedCellData.
            if (this.SelectedCellData != null && this.SelectedCellData.IsSameDataSet(data))
            {
                DeSelectCurrentData();

                if (ItemClickedHandler == null)
                {
                    return;
                }

                ItemClickedHandler(SelectedCellData);
                return;
            }

            // Clearing the old selection first means SelectData finds nothing selected and skips
            // its same-entry check.
            DeSelectCurrentData();
            SelectData(data);

            if (ItemClickedHandler == null)
            {
                return;
            }

            ItemClickedHandler(SelectedCellData);
        }

        /// <summary>
        /// Returns the lowest building stage level above the current level whose unlocked recipes
        /// include one with the same main product resource as the locked recipe. It falls back to
        /// the current level plus one when the recipe has no product or the building data is
        /// missing, and to the last stage's level when no checked stage matches. Example: stages at
        /// levels 1 to 4 and current level 1 give maxLevel 3, so levels 2 and 3 are checked; if
        /// neither unlocks the product, the result is 4.
        /// </summary>
        private static int GetRequiredLevelOfRecipe(recipeType recipe, IContextMenuBuildingObject currentBuilding)
        {
            productType mainProduct = recipe.product.Length > 0 ? recipe.product[kMainProductIndex] : null;
            buildingType building = BalancingDataService.GetBalancingData<buildingType>(currentBuilding.BuildingData.XmlId);

            if (mainProduct == null || building == null)
            {
                return currentBuilding.BuildingData.Level + 1;
            }

            int currentBuildingLevel = currentBuilding.BuildingData.Level;

            stageType[] stages = building.stage;
            // The loop stops short of the last stage; with stages at levels 1..5, maxLevel is
            // 4 and only levels above the current one up to 4 are checked.
            int maxLevel = stages.Length > 2 ? stages[stages.Length - 2].level : 0;

            // The loop runs over level numbers, not array positions, and resolves each level
            // through GetStageType; with two stages or fewer maxLevel is 0 and nothing is checked.
            for (int i = currentBuildingLevel + 1; i <= maxLevel; i++)
            {
                stageType stage = building.GetStageType(i);

                RecipesType[] recipeUnlocks = BuildingBuilder.ParseRecipes(stage.recipeIDs);

                foreach (RecipesType recipeUnlock in recipeUnlocks)
                {
                    recipeType possibleRecipe = BalancingDataService.GetBalancingData<recipeType>((int)recipeUnlock);

                    // Matches on the main product's resource ID, so a different recipe that yields
                    // the same main product also counts as unlocking it.
                    if (possibleRecipe.product.Length > 0 && possibleRecipe.product[kMainProductIndex].resourceId == mainProduct.resourceId)
                    {
                        return stage.level;
                    }
                }
            }

            return stages[stages.Length - 1].level;
        }

        /// <summary>
        /// Finds the entry's position in the flat data list and divides it by dataPerCell to get
        /// the cell index; with 3 products per cell, data index 7 gives cell 2.
        /// </summary>
        private void OnItemSelected(ChooseProductCellData data, Transform transform)
        {
            int highlightedIndex = -1;

            for (int i = 0; i < Data.Count; i++)
            {
                ChooseProductCellData cellData = Data[i];

                if (cellData.IsSameDataSet(data))
                {
                    highlightedIndex = i;
                    break;
                }
            }

            SetHighlight(data.IconAssetName, transform, highlightedIndex / dataPerCell);
        }

        /// <summary>
        /// Removes the highlight only when the reported entry is still the current selection, so
        /// refreshes of other, unselected entries leave it in place.
        /// </summary>
        private void OnItemDeselected(ChooseProductCellData data, Transform transform)
        {
            if (this.SelectedCellData != null && this.SelectedCellData.IsSameDataSet(data))
            {
                RemoveHighlight();
            }
        }

        /// <summary>
        /// The loop does not stop at the first match, so every entry with the data's ID triggers a
        /// jump; with unique IDs there is exactly one.
        /// </summary>
        private void ChangePage(ChooseProductCellData data)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if (data.ID == Data[i].ID)
                {
                    JumpToIndex(i);
                    CheckPagingButtons();
                }
            }
        }

        /// <summary>
        /// Index 0 is the first page and NumberOfCells - 1 the last, so each button is disabled at
        /// its end; with a single cell, both are disabled.
        /// </summary>
        private void CheckPagingButtons()
        {
            int index = scroller.GetCurrentIndex();

            if (previousPageButton.HasButton)
            {
                previousPageButton.SetInteractable(index != 0);
            }

            if (nextPageButton.HasButton)
            {
                nextPageButton.SetInteractable(index != scroller.NumberOfCells - 1);
            }
        }

        /// <summary>
        /// Moves the highlighter under the selected item's transform as its first sibling, so it
        /// draws behind the item's other children, and resets its scale and vertical offset.
        /// Disabling and re-enabling the scroll view canvas makes it redraw with the reparented
        /// highlighter.
        /// </summary>
        private void SetHighlight(string iconAssetName, Transform position, int highlightedIndex)
        {
            foreach (PreviewImageWidget image in highlightImages)
            {
                image.Setup(iconAssetName);
            }

            imageHighlighter.transform.SetParent(position);
            imageHighlighter.transform.SetAsFirstSibling();
            imageHighlighter.transform.localScale = Vector3.one;
            imageHighlighter.transform.localPosition = new Vector3(0, highlighterOffsetY, 0);
            imageHighlighter.SetActive(true);
            if (scrollViewCanvas != null)
            {
                scrollViewCanvas.enabled = false;
                scrollViewCanvas.enabled = true;
            }

            this.highlightedCellIndex = highlightedIndex;
        }

        /// <summary>
        /// Moving the highlighter back to its original parent stops it from travelling with a
        /// recycled cell view.
        /// </summary>
        private void RemoveHighlight()
        {
            imageHighlighter.SetActive(false);
            imageHighlighter.transform.SetParent(defaultHighlighterParent);

            this.highlightedCellIndex = -1;
        }

        /// <summary>
        /// Snaps one cell back; both page buttons rely on OnScrollerSnapped to refresh their
        /// interactable state afterwards.
        /// </summary>
        private void OnPreviousPageClicked()
        {
            scroller.Snap(-1);
        }

        private void OnNextPageClicked()
        {
            scroller.Snap(1);
        }

        private void OnScrollerSnapped(EnhancedScroller enhancedScroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
        {
            CheckPagingButtons();
        }
    }
}
