/*
 * Lists the clicked building's boost recipes in a scroller and keeps
 * ContextMenuService.ChosenBoost in step with the selection. Show rebuilds the list by dropping
 * recipes flagged usable only when feasible if their cost check returns a result, marking the rest
 * locked or unlocked by player level, and sorting ascending. After the scroller data is reset, the
 * stored boost is selected if it is still listed and cleared otherwise. Clicks write the clicked
 * recipe id back as the chosen boost.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;

namespace PELSALIA.AoK {
    public class ContextMenuChooseBoostComponent : AContextMenuComponent {
        [UnityEngine.SerializeField] private ChooseProductScrollerController scrollController;

        public override void Init() { scrollController.Init(OnItemClicked); }

        public override void Dispose() { }

        public override void Show() {
            RefreshList();

            base.Show();
        }

        private void RefreshList() {
            // get clicked building, must be recipe object
            IContextMenuBuildingObject buildingObject = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;
            if (buildingObject?.BuildingData != null) {
                BuildingData data = buildingObject.BuildingData;
                RecipesType[] availableRecipes = data.BoostRecipes;
                var products = new List<ChooseProductCellData>();

                for (var i = 0; i < availableRecipes.Length; i++) {
                    RecipesType availableRecipe = availableRecipes[i];
                    // The icon and name come from the resource shown for this recipe, which
                    // FarmAssetConfiguration maps from the building's XmlId and the recipe id.
                    ResourcesType resourceId = FarmAssetConfiguration.GetShownResourceFromRecipeId(data.XmlId, (int) availableRecipe);
                    var resource = BalancingDataService.GetBalancingData<resourceType>((int) resourceId);
                    var recipe = BalancingDataService.GetBalancingData<recipeType>((int) availableRecipe);
                    if (recipe.useableIfFeasibleSpecified && recipe.useableIfFeasible) {
                        ResourceCheckerResult resourceCheckerResult = ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(recipe.
                                                                                                                              cost, PlayerInventoryService.
                                                                                                                              InventoryProvider));

                        // A non-null check result removes the recipe from the list.
                        if (resourceCheckerResult != null) {
                            continue;
                        }
                    }

                    ChooseProductCellData.LockReason lockReason = RecipeCheckerService.IsLocked(recipe)
                        ? ChooseProductCellData.LockReason.LockedByPlayerLevel
                        : ChooseProductCellData.LockReason.Unlocked;

                    products.Add(new ChooseProductCellData(
                                     FarmAssetConfiguration.GetResourceNameFromId((int) resourceId),
                                     Localize.Text(resource.locaKey),
                                     (int) availableRecipe,
                                     0,
                                     recipe.sortOrder,
                                     lockReason,
                                     string.Empty));
                }

                products.Sort(new ProductComparer(SortOrderType.Ascending));

                // The old selection is cleared before the new data is set, so no cell from the
                // previous list stays selected.
                scrollController.DeSelectCurrentData();
                scrollController.SetData(products);

                // find chosen recipe and select
                SelectChosenRecipe(products);
            }
        }

        private void SelectChosenRecipe(IReadOnlyList<ChooseProductCellData> products) {
            // Only boosts present in the filtered list can stay chosen. A stored boost that was
            // filtered out, or that the building does not offer, ends as None.
            RecipesType chosenRecipe = ContextMenuService.ChosenBoost;

            // there is one selected so we select it
            if (chosenRecipe != RecipesType.None) {
                for (var i = 0; i < products.Count; i++) {
                    ChooseProductCellData data = products[i];

                    // find the right data
                    if (data.ID == (int) chosenRecipe) {
                        scrollController.SelectData(data);

                        ContextMenuService.ChosenBoost = (RecipesType) products[i].ID;
                        return;
                    }
                }
            }

            // nothing matched, clear the chosen boost
            ContextMenuService.ChosenBoost = RecipesType.None;
        }

        private static void OnItemClicked(ChooseProductCellData clickedItem) {
            // A null click stores the enum value 0 as the chosen boost.
            ContextMenuService.ChosenBoost = (RecipesType)(clickedItem?.ID ?? 0);

            AudioService.PlayInteractionSound(InteractionSoundType.TapInteractableItem);
        }

        public override string ToString() { return "ChooseBoost"; }
    }
}
