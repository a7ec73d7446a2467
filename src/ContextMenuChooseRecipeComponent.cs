/*
 * Lists the recipes a clicked building can produce now, along with those it would gain at its
 * final stage, and tracks the chosen recipe per recipe mapping id in ContextMenuService.
 * RefreshList collects the current recipes with a player-level lock state and adds final-stage
 * recipes whose main product is not yet produced, marked locked by building level. It then sorts
 * the list ascending and reselects. The list is rebuilt on Show and whenever the chosen recipe or
 * the clicked building changes. Hide unsubscribes and clears the scroller, and both selection and
 * clicks write the chosen recipe and the choose-recipe flag.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;

namespace PELSALIA.AoK {
    public class ContextMenuChooseRecipeComponent : AContextMenuComponent {
        /// <summary>
        /// Index of the main product in a recipe's product array; future recipes are matched
        /// against current ones by the resource at this index.
        /// </summary>
        private const int kMainProductIndex = 0;

        [UnityEngine.SerializeField] private ChooseProductScrollerController scrollController;

        public override void Init() { scrollController.Init(OnItemClicked); }

        public override void Dispose() { }

        public override void Show() {
            // register for updates
            ContextMenuService.ChosenRecipeChanged += OnChosenRecipeChanged;
            ContextMenuService.ClickedBuildingChanged += OnClickedBuildingChanged;

            // Subscriptions are made before the first rebuild, and Hide removes each of them.
            RefreshList();

            base.Show();
        }

        public override void Hide() {
            ContextMenuService.ChosenRecipeChanged -= OnChosenRecipeChanged;
            ContextMenuService.ClickedBuildingChanged -= OnClickedBuildingChanged;

            // Clearing the data on Hide drops all cells, so the next Show starts from an empty
            // list.
            scrollController.ClearData();

            base.Hide();
        }

        private void RefreshList() {
            // get clicked building, must be recipe object
            IContextMenuBuildingObject buildingObject = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;
            if (buildingObject?.BuildingData == null) {
                return;
            }

            BuildingData data = buildingObject.BuildingData;
            // available products
            RecipesType[] availableRecipes = data.AvailableRecipes;

            // populate list
            var products = new List<ChooseProductCellData>();

            // Current recipes are added before future ones, but the final order comes only from
            // the sort below.
            AddAllAvailableRecipes(availableRecipes, data, products);

            // future products
            // some are also available, nothing to do with them
            IEnumerable<RecipesType> futureAvailableRecipes = FindAllRecipesUnlockedAtHigherBuildingLevel(data);
            // Final-stage recipes that are already current never come back from this call, because
            // their main product is already in the running set.
            AddAllFutureRecipes(futureAvailableRecipes, data, products);

            products.Sort(new ProductComparer(SortOrderType.Ascending));

            // reset selection
            scrollController.DeSelectCurrentData();
            scrollController.SetData(products);

            // find chosen recipe and select
            SelectChosenRecipe(products);
        }

        /// <summary>
        /// Future recipes get the same feasibility filter as current ones but are always marked
        /// LockedByBuildingLevel, with the localized production time as the subtitle.
        /// </summary>
        private static void AddAllFutureRecipes(IEnumerable<RecipesType> futureAvailableRecipes, BuildingData buildingData,
                                                ICollection<ChooseProductCellData> products) {
            foreach (RecipesType futureRecipe in futureAvailableRecipes) {
                ResourcesType resourceId = FarmAssetConfiguration.GetShownResourceFromRecipeId(buildingData.XmlId, (int) futureRecipe);
                var resource = BalancingDataService.GetBalancingData<resourceType>((int) resourceId);
                var recipe = BalancingDataService.GetBalancingData<recipeType>((int) futureRecipe);

                // The cost check runs with DoNotShowDialog, and a non-null result drops the recipe
                // from the list.
                if (recipe.useableIfFeasibleSpecified && recipe.useableIfFeasible) {
                    ResourceCheckerResult resourceCheckerResult = ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(recipe.
                                                                                                                          cost, PlayerInventoryService.
                                                                                                                          InventoryProvider).
                                                                                                                      WithDisplayDialog(
                                                                                                                                        ResourceCheckDialogDisplay
                                                                                                                                           .DoNotShowDialog));
                    if (resourceCheckerResult != null) {
                        continue;
                    }
                }

                products.Add(new ChooseProductCellData(
                                 FarmAssetConfiguration.GetResourceNameFromId((int) resourceId),
                                 Localize.Text(resource.locaKey),
                                 (int) futureRecipe,
                                 0,
                                 recipe.sortOrder,
                                 ChooseProductCellData.LockReason.LockedByBuildingLevel,
                                 string.Format("{0}", Localize.Duration(recipe.productionTime))));
            }
        }

        /// <summary>
        /// Each current recipe becomes a cell locked by player level when RecipeCheckerService
        /// reports it locked, and unlocked otherwise. Its subtitle is the localized production
        /// time.
        /// </summary>
        private static void AddAllAvailableRecipes(IEnumerable<RecipesType> availableRecipes, BuildingData buildingData,
                                                   ICollection<ChooseProductCellData> products) {
            foreach (RecipesType availableRecipe in availableRecipes) {
                ResourcesType resourceId = FarmAssetConfiguration.GetShownResourceFromRecipeId(buildingData.XmlId, (int) availableRecipe);
                var resource = BalancingDataService.GetBalancingData<resourceType>((int) resourceId);
                var recipe = BalancingDataService.GetBalancingData<recipeType>((int) availableRecipe);
                if (recipe.useableIfFeasibleSpecified && recipe.useableIfFeasible) {
                    ResourceCheckerResult resourceCheckerResult = ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(recipe.
                                                                                                                          cost, PlayerInventoryService.
                                                                                                                          InventoryProvider).
                                                                                                                      WithDisplayDialog(
                                                                                                                                        ResourceCheckDialogDisplay
                                                                                                                                           .DoNotShowDialog));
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
                                 string.Format("{0}", Localize.Duration(recipe.productionTime))));
            }
        }

        /// <summary>
        /// Returns the final-stage recipes whose main product no current recipe makes. For example,
        /// current recipes making wheat and corn, against final-stage recipes making wheat, corn
        /// and sugar, return only the sugar recipe.
        /// </summary>
        private static IEnumerable<RecipesType> FindAllRecipesUnlockedAtHigherBuildingLevel(BuildingData buildingData) {
            // we will search for things which will be available after it reaches max level
            var buildingType = BalancingDataService.GetBalancingData<buildingType>(buildingData.XmlId);
            // The building type must have at least one stage, and only the last one is read.
            stageType lastBuildingStage = buildingType.stage[buildingType.stage.Length - 1];

            if (lastBuildingStage == null) {
                return new RecipesType[0];
            }

            RecipesType[] currentlyUnlockedRecipes = buildingData.AvailableRecipes;
            RecipesType[] finalRecipes = BuildingBuilder.ParseRecipes(lastBuildingStage.recipeIDs);

            // if the above are of the same length we don't have anything to display
            if (currentlyUnlockedRecipes.Length == finalRecipes.Length) {
                return new RecipesType[0];
            }

            // Only a capacity hint; Max keeps it from going negative when the current list is
            // longer than the final one.
            int futureRecipesAmount = System.Math.Max(finalRecipes.Length - currentlyUnlockedRecipes.Length, 0);
            var futureRecipes = new List<RecipesType>(futureRecipesAmount);

            var runningResourceIds = new HashSet<int>();

            foreach (RecipesType unlockedRecipeId in currentlyUnlockedRecipes) {
                var recipe = BalancingDataService.GetBalancingData<recipeType>((int) unlockedRecipeId);
                // Recipes without products add nothing to the running set and are never offered as
                // future recipes.
                if (recipe.product.Length == 0) {
                    continue;
                }

                productType mainProduct = recipe.product[kMainProductIndex];

                runningResourceIds.Add(mainProduct.resourceId);
            }

            // add those recipes which would produce different resources
            foreach (RecipesType finalRecipe in finalRecipes) {
                var recipe = BalancingDataService.GetBalancingData<recipeType>((int) finalRecipe);
                if (recipe.product.Length == 0) {
                    continue;
                }

                productType mainProduct = recipe.product[kMainProductIndex];

                if (!runningResourceIds.Contains(mainProduct.resourceId)) {
                    futureRecipes.Add(finalRecipe);
                }
            }

            return futureRecipes.ToArray();
        }

        private void OnChosenRecipeChanged(ChosenRecipeChangedVO recipeVO) { RefreshList(); }

        /// <summary>
        /// when we clicked somewhere else in the menu
        /// </summary>
        /// <param name="building"></param>
        private void OnClickedBuildingChanged(IContextMenuObject building) { RefreshList(); }

        /// <summary>
        /// selects chosen recipe if exists, selects default otherwise, if default doesn't exist -> deselects
        /// </summary>
        private void SelectChosenRecipe(IReadOnlyList<ChooseProductCellData> products) {
            // find the clicked building
            IContextMenuRecipeObject clickedBuilding = ContextMenuService.GetClickedBuilding() as IContextMenuRecipeObject;
            if (clickedBuilding == null) {
                return;
            }

            // The choice is looked up by the building's RecipeMappingId, not by its building id.
            RecipesType chosenRecipe = ContextMenuService.GetChosenRecipe(clickedBuilding.RecipeMappingId);

            // there is one selected so we select it
            if (chosenRecipe != RecipesType.None) {
                foreach (ChooseProductCellData data in products) {
                    // find the right data
                    if (data.ID == (int) chosenRecipe) {
                        // A locked chosen recipe is not selected and the flag is cleared.
                        if (data.LockStatus != ChooseProductCellData.LockReason.Unlocked) {
                            // A locked choice is not replaced by the default, and the stored
                            // recipe itself is left unchanged.
                            scrollController.DeSelectCurrentData();
                            ContextMenuService.SetChooseRecipeFlag(false);
                            return;
                        }

                        scrollController.SelectData(data);
                        ContextMenuService.SetChooseRecipeFlag(true);
                        return;
                    }
                }
            }

            // Reached when nothing is chosen or the chosen recipe is not listed. The default is
            // the first entry in sorted order and is stored as the chosen recipe for the mapping
            // id.
            if (products.Count == 0) {
                scrollController.DeSelectCurrentData();
                ContextMenuService.SetChooseRecipeFlag(false);
                return;
            }

            // none of them is selected, we will select the first by default
            scrollController.SelectData(products[0]);
            ContextMenuService.SetChosenRecipe(clickedBuilding.RecipeMappingId, (RecipesType) products[0].ID);
            ContextMenuService.SetChooseRecipeFlag(true);
        }

        // called when an item is clicked
        private static void OnItemClicked(ChooseProductCellData clickedItem) {
            // The sound plays before the building check, so it plays even when the clicked object
            // is not a recipe object.
            AudioService.PlayInteractionSound(InteractionSoundType.TapInteractableItem);

            IContextMenuRecipeObject contextMenuRecipeObject = ContextMenuService.GetClickedBuilding() as IContextMenuRecipeObject;
            if (contextMenuRecipeObject == null) {
                return;
            }

            // A null item only clears the flag; the stored recipe for the mapping id is left
            // unchanged.
            if (clickedItem == null) {
                ContextMenuService.SetChooseRecipeFlag(false);
            }
            else {
                ContextMenuService.SetChosenRecipe(contextMenuRecipeObject.RecipeMappingId, (RecipesType) clickedItem.ID);
                ContextMenuService.SetChooseRecipeFlag(true);
            }
        }

        public override string ToString() { return "ChooseRecipe"; }
    }
}
