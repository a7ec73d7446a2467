/*
 * Guides the player to a source of the wanted recipes by choosing one action and driving the
 * camera, context menu and dialogs. Init, given resource types or recipe ids, clears the caches
 * and sets the recipe ids. The lazy properties then query outskirts, owned buildings and building
 * balancing data, and keep the results until the next Reset or Init. CanShowMe and RunShowMe check
 * the same three sources in the same order: an outskirt, an owned building, then any building type
 * whose first stage lists a recipe. For owned buildings, a fixed chain of filters chooses what to
 * show.
 */
#region

using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;

#endregion



namespace PELSALIA.AoK {
  
    public class ShowMeObtainResources : IShowMeAction {

        /// <summary>
        /// Starts as the shared empty list rather than null, so the lazy properties can run before
        /// Init and simply find nothing.
        /// </summary>
        private IList<int> RecipeIds = emptyList;

        private OutskirtsType outskirtThatProducesAfterTravel;
        private bool shouldTryToCollectResourcesAfterTravel;
        private List<BuildingData> currentBuildingsForRecipesAfterTravel;
        private int buildingThatProducesRecipeIdAfterTravel;

        /// <summary>
        /// Reuse the initial recipe HashSet for all comparisons
        /// </summary>
        private HashSet<int> recipeIdsSet;
        /// <summary>
        /// Built once from RecipeIds on first access and reused by the outskirt and building
        /// queries; Reset sets it back to null so the next access rebuilds it. Duplicate ids in
        /// RecipeIds collapse into one entry.
        /// </summary>
        private HashSet<int> RecipeIdsSet {
            get {
                if (recipeIdsSet == null) {
                    recipeIdsSet = new HashSet<int>();
                    int count = RecipeIds.Count;
                    for (int index = 0; index < count; index++) {
                        int recipeIditem = RecipeIds[index];
                        recipeIdsSet.Add(recipeIditem);
                    }
                }

                return recipeIdsSet;
            }
        }

        /// <summary>
        /// Cache a building type that produces one of the required recipes
        /// </summary>
        private buildingType anyBuildingThatProducesRecipe;
        /// <summary>
        /// A null result looks the same as not computed yet, so when no building type matches,
        /// every access scans the balancing data again.
        /// </summary>
        private buildingType AnyBuildingThatProducesRecipe {
            get {
                return anyBuildingThatProducesRecipe ??
                    (anyBuildingThatProducesRecipe = FindAnyBuildingThatProducesRecipe(RecipeIds));
            }
        }

        private const char kBuildingRecipeSeparator = ',';

        /// <summary>
        /// Cache all building data that contains the required resources types
        /// </summary>
        private List<BuildingData> buildingsForRecipes;
        /// <summary>
        /// RunShowMe sorts this cached list in place, so later reads get it already ordered.
        /// </summary>
        private List<BuildingData> BuildingsForRecipes {
            get {
                return buildingsForRecipes ??
                    (buildingsForRecipes = BuildingService.GetAllBuildingsForRecipes(RecipeIdsSet));
            }
        }

        /// <summary>
        /// Cache all the outskirt data that produces the required resources types
        /// </summary>
        private OutskirtsType outskirtThatProducesRecipes;
        /// <summary>
        /// OutskirtsType.None also marks not yet queried, so a lookup that finds no outskirt is
        /// repeated on each access until one is found or Reset runs.
        /// </summary>
        private OutskirtsType OutskirtThatProducesRecipes {
            get {
                if (outskirtThatProducesRecipes == OutskirtsType.None)
                    outskirtThatProducesRecipes = OutskirtsService.GetOutskirtThatProducesRecipe(RecipeIdsSet);
                return outskirtThatProducesRecipes;
            }
        }

        #region Public API

        /// <summary>
        /// Resets first so caches built for an earlier target are not reused, then expands the
        /// resource types into every recipe that outputs one of them.
        /// </summary>
        public void Init(IList<ResourcesType> resourceTypes) {
            Reset();
            RecipeIds = FindAllRecipesThatOutputResources(resourceTypes);
        }

        /// <summary>
        /// Stores the reference to the given list; later changes the caller makes to it are seen
        /// here, but caches that are already built are not refreshed.
        /// </summary>
        public void Init(IList<int> recipeIds) {
            Reset();
            RecipeIds = recipeIds;
        }

        /// <summary>
        /// Only reports whether any step of RunShowMe would act. Reading the properties here also
        /// fills their caches for the RunShowMe that follows.
        /// </summary>
        public bool CanShowMe() {
            if (OutskirtThatProducesRecipes != OutskirtsType.None)
                return true;

            var buildingsForRecipes = BuildingsForRecipes;
            bool hasBuildingThatProducesRecipes = buildingsForRecipes.Count > 0;
        if (!hasBuildingThatProducesRecipes)
          return AnyBuildingThatProducesRecipe != null;

        return true;
        }

        public void RunShowMe() {
            RunShowMe(true);
        }

        public void RunShowMeStartProductionOnly() {
            RunShowMe(false);
        }

        /// <summary>
        /// Each branch that acts first closes open dialogs and the context menu. When no source
        /// exists at all, the method returns without touching the UI.
        /// </summary>
        private void RunShowMe(bool shouldTryToCollectResources) {
            // grab "Outskirt" first, since they don't need to check anything at all, they always including the needed recipe
            OutskirtsType outskirt = OutskirtThatProducesRecipes;
            if (outskirt != OutskirtsType.None) {
                CloseAllViews();
                OutskirtsService.FocusOutskirt(outskirt);
                return;
            }

            // list of all building where we have a chance to collect or start the items on the building
            List<BuildingData> currentBuildingsForRecipes = BuildingsForRecipes;
            int buildingCount = currentBuildingsForRecipes.Count;
            if (buildingCount > 0) {
                // The descending level comparer puts the highest-level building first, and every
                // filter below and the final fallback take element 0.
                currentBuildingsForRecipes.Sort(buildingLevelComparer);
                CloseAllViews();
                ShowMeOnFarmBuilding(shouldTryToCollectResources, currentBuildingsForRecipes);
                return;
            }

            // no collect or producing ready building exists
            // -- lead farmer to building that can be level therefor allows future collect
            buildingType buildingToUpgrade = AnyBuildingThatProducesRecipe;
            if (buildingToUpgrade != null) {
                CloseAllViews();
                OpenBuildingDialog(buildingToUpgrade.id);
                return;
            }
        }

        #endregion

        #region Obtain processing

        /// <summary>
        /// Tries each option in a fixed order and stops at the first that acts: collect finished
        /// output, look at running production, start production in an idle building, finish a
        /// construction whose timer ran out, or speed up a running construction. Otherwise it
        /// focuses the first building. A stage that needs the BuildingController falls through to
        /// the next stage when no controller is found or the building has no iso component.
        /// </summary>
        private void ShowMeOnFarmBuilding(bool shouldTryToCollectResources, IList<BuildingData> currentBuildingsForRecipes) {
            // First, check if we have Items to Collect in any building
            if (shouldTryToCollectResources) {
                // Only this collect step is optional; RunShowMeStartProductionOnly passes false
                // and goes straight to the production checks.
                List<BuildingData> buildingsWithFinishedRecipes = FilterBuildingsReadyForCollecting(currentBuildingsForRecipes, RecipeIds);
                // this building exists! lead player to the building
                if (buildingsWithFinishedRecipes.Count > 0) {
                    BuildingData buildingToCollect = buildingsWithFinishedRecipes[0];

                    buildingToCollect.FocusBuildingInIsoView();
                    Zoom();

                    return;
                }
            }

        // Then, check if we have can start producing an item
        List<BuildingData> buildingsWithoutItemInProduction = FilterBuildingsProducingItems(currentBuildingsForRecipes, RecipeIds);

        if (buildingsWithoutItemInProduction.Count > 0) {
          BuildingData buildingToStartProcution = buildingsWithoutItemInProduction[0];

          // The focus happens before the controller lookup, so if the lookup fails the camera has
          // already moved and the later stages run from there.
          buildingToStartProcution.FocusBuildingInIsoView();

          BuildingController buildingController = SceneInfoService.Get<BuildingController>();
          IsoBuildingComponent isoBuilding;
          if (buildingController != null && buildingController.TryGetIsoBuilding(buildingToStartProcution.BuildingId, out isoBuilding)) {
            ContextMenuService.OpenContextMenu(isoBuilding);
            return;
          }
        }

        // Recipe Idle
        List<BuildingData> idleBuildings = FilterIdleBuildings(currentBuildingsForRecipes);
        if (idleBuildings.Count > 0) {
          BuildingData buildingToStartProduction = idleBuildings[0];

          BuildingController buildingController = SceneInfoService.Get<BuildingController>();
          IsoBuildingComponent isoBuilding;
            if (buildingController != null && buildingController.TryGetIsoBuilding(buildingToStartProduction.BuildingId, out isoBuilding)) {
                // Takes the first of the building's own recipes that is also required, and
                // preselects it in the context menu.
                RecipesType recipeToProduce = GetRecipeTypeFromBuilding(buildingToStartProduction, RecipeIds);
                ContextMenuService.OpenContextMenu(isoBuilding, recipeToProduce);

                var recipesType = BalancingDataService.GetBalancingData<recipeType>((int) recipeToProduce);
                // Recipes whose maxStackSize is above 1 get a quantity slider in the menu, and the
                // arrow is then drawn higher to match.
                var hasSlider = recipesType.maxStackSize > 1;
                ShowArrowOnProduceButton(hasSlider);
                return;
            }
        }



        // do we have constructing/upgrading in one of the buildings?
        List<BuildingData> currentConstructingBuildingsToFinish = FilterBuildingsConstructionDone(currentBuildingsForRecipes);
        if (currentConstructingBuildingsToFinish.Count > 0) {
          currentConstructingBuildingsToFinish[0].FocusBuildingInIsoView();
          Zoom();
          BuildingController buildingController = SceneInfoService.Get<BuildingController>();
          // The building is wiggled only when a BuildingController exists; focus and zoom run
          // either way.
          buildingController?.WiggleBuilding(currentConstructingBuildingsToFinish[0]);
          return;
        }

            List<BuildingData> currentConstructingBuildings = FilterConstructingBuildings(currentBuildingsForRecipes);
            if (currentConstructingBuildings.Count > 0) {
                var buildingToSpeedup = currentConstructingBuildings[0];

                BuildingController buildingController = SceneInfoService.Get<BuildingController>();
                if (buildingController != null &&
                    buildingController.TryGetIsoBuilding(buildingToSpeedup.BuildingId, out IsoBuildingComponent isoBuilding)) {
                    var recipeType = GetRecipeTypeFromBuilding(buildingToSpeedup, RecipeIds);
                    ContextMenuService.OpenContextMenu(isoBuilding, recipeType);
                    return;
                }
            }

            // all best cards are played - show him the first building that produces his resource:
            currentBuildingsForRecipes[0].FocusBuildingInIsoView();
            Zoom();
            BuildingController buildingController1 = SceneInfoService.Get<BuildingController>();
            buildingController1?.WiggleBuilding(currentBuildingsForRecipes[0]);
        }

        #endregion

        /// <summary>
        /// Zooms from the current zoom level down to the camera's MinSize with no initial delay;
        /// used after a building has been focused.
        /// </summary>
        private static void Zoom() {
            CameraService.MainCamera.CreateInitialZoom(
                new MainCamera.ZoomingOptions {
                    OverrideInitialDelaySeconds = 0,
                    ShouldStartZoomFromCurrentZoomLevel = true,
                    OverrideFinalZoomLevel = CameraService.MainCamera.MinSize
                });
        }

        /// <summary>
        /// Returns every cache to its not-computed state; the outskirt goes back to None, which the
        /// property reads as not queried.
        /// </summary>
        public void Reset() {
            RecipeIds = emptyList;
            buildingsForRecipes = null;
            anyBuildingThatProducesRecipe = null;
            recipeIdsSet = null;
            outskirtThatProducesRecipes = OutskirtsType.None;
        }

        private static void CloseAllViews() {
            UIService.CloseAllDialogs();
            ContextMenuService.CloseContextMenu();
        }

        /// <summary>
        /// Shared by all instances and orders buildings from highest to lowest level.
        /// </summary>
        private static readonly IComparer<BuildingData> buildingLevelComparer = new BuildingLevelComparer(SortOrderType.Descending, false);

        /// <summary>
        /// Static zero-capacity list used as the default RecipeIds, so an instance never holds a
        /// null list.
        /// </summary>
        private static readonly IList<int> emptyList = new List<int>(0);

        /// <summary>
        /// Scans the building's recipes in the building's own order and returns the first one that
        /// appears in the list, so that order decides ties. For example, available recipes 3 and 8
        /// with a required list of 8 and 3 gives 3. Returns RecipesType.None when nothing matches.
        /// </summary>
        private static RecipesType GetRecipeTypeFromBuilding(BuildingData building, IList<int> recipeIdList) {
            for (int i = 0; i < building.AvailableRecipes.Length; i++) {
                var recipeTypeFromBuilding = building.AvailableRecipes[i];
                for (int j = 0; j < recipeIdList.Count; j++) {
                    var recipeRequiredId = recipeIdList[j];
                    if ((int) recipeTypeFromBuilding == recipeRequiredId)
                        return recipeTypeFromBuilding;
                }
            }

            return RecipesType.None;
        }

        /// <summary>
        /// Looks only at each building type's first stage, whose recipe ids are a comma-separated
        /// string. The required ids are turned into strings once, then compared by exact string
        /// equality with each split entry. For example, ids 12 and 7 against "3,7" match on "7" and
        /// return that building. Types with an empty recipe string are skipped, and null is
        /// returned when nothing matches.
        /// </summary>
        private static buildingType FindAnyBuildingThatProducesRecipe(IList<int> recipeIds) {
      var allBuildings = BalancingDataService.GetBalancingData<buildingType>();

      int recipesCount = recipeIds.Count;
      var bufferedRecipeIds = new string[recipesCount];
      for (int i = 0; i < recipesCount; i++) {
        int recipe = recipeIds[i];
        bufferedRecipeIds[i] = recipe.ToString();
      }

      for (int i = 0; i < allBuildings.Length; i++) {
        var building = allBuildings[i];

        string recipeIDs = building.stage[0].recipeIDs;
        if (string.IsNullOrEmpty(recipeIDs))
          continue;

        string[] availableRecipes = recipeIDs.Split(kBuildingRecipeSeparator);
        int availableRecipesCount = availableRecipes.Length;

        for (int j = 0; j < availableRecipesCount; j++) {
          for (int k = 0; k < bufferedRecipeIds.Length; k++) {
            string bufferedRecipeId = bufferedRecipeIds[k];
            if (bufferedRecipeId.Equals(availableRecipes[j]))
              return allBuildings[i];
          }
        }
      }

      return null;
    }

        /// <summary>
        ///   Open the building menu on the buildings tab with the given building preselected.
        /// </summary>
        /// <param name="preselectedBuildingId"> the building id </param>
        private static void OpenBuildingDialog(int preselectedBuildingId) {
            var buildMenuProperties = new BuildMenuProperties {
                Tab = BuildMenuCategoryType.Buildings,
                PreselectedBuildingId = preselectedBuildingId
            };

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildMenuDialogIdentifier, buildMenuProperties, DialogPriority.Foreground));
        }

        /// <summary>
        /// Keeps buildings whose production is Done and whose finished recipe is one of the
        /// required ids; buildings with no production data are dropped.
        /// </summary>
        private static List<BuildingData> FilterBuildingsReadyForCollecting(IList<BuildingData> buildings, ICollection<int> recipeIds) {
            List<BuildingData> filteredBuildings = new List<BuildingData>();
            for (int i = 0; i < buildings.Count; i++) {
                var buildingData = buildings[i];
                ProductionData productionData = ProductionService.GetProductionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
                if (productionData != null && productionData.ProductionState == ProductionState.Done && recipeIds.Contains(productionData.RecipeId))
                    filteredBuildings.Add(buildingData);
            }

            return filteredBuildings;
        }

        /// <summary>
        /// Keeps buildings that have neither production data nor construction data, so nothing is
        /// running in them.
        /// </summary>
        private static List<BuildingData> FilterIdleBuildings(IList<BuildingData> buildings) {
            var filteredBuildings = new List<BuildingData>();
            for (int i = 0; i < buildings.Count; i++) {
                var buildingData = buildings[i];
                ProductionData productionData = ProductionService.GetProductionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
                ConstructionData constructionData = BuildingGroundModel.GetConstructionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
                if (productionData == null && constructionData == null)
                    filteredBuildings.Add(buildingData);
            }

            return filteredBuildings;
        }

        /// <summary>
        /// Keeps buildings being constructed or upgraded whose timer still has time left; these are
        /// the speed-up candidates.
        /// </summary>
        private static List<BuildingData> FilterConstructingBuildings(IList<BuildingData> buildings) {
            var filteredBuildings = new List<BuildingData>();
            for (int i = 0; i < buildings.Count; i++) {
                var buildingData = buildings[i];
                ConstructionData constructionData = BuildingGroundModel.GetConstructionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
            if (buildingData.BuildingState == BuildingState.Constructing || buildingData.BuildingState == BuildingState.Upgrading) {
              if (constructionData != null && constructionData.RemainingTime.RemainingTime > 0)
                filteredBuildings.Add(buildingData);
            }
            }

            return filteredBuildings;
        }

        /// <summary>
        /// Same states as FilterConstructingBuildings, but the remaining time is zero or less, so
        /// the construction is only waiting to be completed.
        /// </summary>
        private static List<BuildingData> FilterBuildingsConstructionDone(IList<BuildingData> buildings) {
            var filteredBuildings = new List<BuildingData>();
            for (int i = 0; i < buildings.Count; i++) {
                var buildingData = buildings[i];
                ConstructionData constructionData = BuildingService.GetConstructionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
            if (buildingData.BuildingState == BuildingState.Constructing || buildingData.BuildingState == BuildingState.Upgrading) {
              if (constructionData != null && constructionData.RemainingTime.RemainingTime <= 0)
                filteredBuildings.Add(buildingData);
            }
        }

            return filteredBuildings;
        }

        /// <summary>
        /// Keeps buildings whose production is Started or Half when the running recipe is required
        /// or is one of the building's own recipes; the break adds each building at most once.
        /// </summary>
        private static List<BuildingData> FilterBuildingsProducingItems(IList<BuildingData> buildings, ICollection<int> recipeIds) {
            List<BuildingData> filteredBuildings = new List<BuildingData>();
            for (int i = 0; i < buildings.Count; i++) {
                var buildingData = buildings[i];
                ProductionData productionData = ProductionService.GetProductionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
                if (productionData != null && (productionData.ProductionState == ProductionState.Started || productionData.ProductionState == ProductionState.Half)) {
                    var recipeBalancingData = BalancingDataService.GetBalancingData<recipeType>(productionData.RecipeId);
                    for (int j = 0; j < recipeBalancingData.product.Length; j++) {
                        if (recipeIds.Contains(productionData.RecipeId) || CanBuildingProduceRecipe(buildingData, (RecipesType) recipeBalancingData.id)) {
                            filteredBuildings.Add(buildingData);
                            break;
                        }
                    }
                }
            }

            return filteredBuildings;
        }

        /// <summary>
        /// Collects the ids of recipes that have a product whose resource id equals one of the
        /// given resource types, compared as ints. The break adds a recipe only once, so a recipe
        /// that outputs two of the requested resources appears a single time.
        /// </summary>
        private static IList<int> FindAllRecipesThatOutputResources(IList<ResourcesType> resourceTypes) {
            var resourcesHashSet = new HashSet<int>();
            for (int index = 0; index < resourceTypes.Count; index++) {
                var resource = resourceTypes[index];
                resourcesHashSet.Add((int) resource);
            }

            IList<int> recipeIds = new List<int>();
            foreach (recipeType recipe in BalancingDataService.GetBalancingData<recipeType>()) {
                for (int i = 0; i < recipe.product.Length; i++) {
                    var recipeProduct = recipe.product[i];
                    if (resourcesHashSet.Contains(recipeProduct.resourceId)) {
                        recipeIds.Add(recipe.Id);
                        break;
                    }
                }
            }

            return recipeIds;
        }

        /// <summary>
        /// Linear search of the building's available recipes for an exact match.
        /// </summary>
        private static bool CanBuildingProduceRecipe(BuildingData building, RecipesType recipe) {
            for (int i = 0; i < building.AvailableRecipes.Length; i++) {
                if (building.AvailableRecipes[i] == recipe)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the tutorial arrow panel anchored at the bottom center, rotated -140 degrees
        /// around z at x 660. Its y is 485 when the menu has a slider and 390 when it does not.
        /// </summary>
        private static void ShowArrowOnProduceButton(bool hasSlider) {
            var panelProperties = TutorialArrowPanelProperties.CreateDefault();
            panelProperties.Anchor = AnchorPresets.BottonCenter;
            panelProperties.Arrow.RotationEuler = new UnityEngine.Vector3(0, 0, -140);
            panelProperties.Arrow.Position = new UnityEngine.Vector3(660, hasSlider ? 485 : 390, 0);

            UIService.OpenPanel(new OpenPanelVO(new ScreenIdentifier("TutorialArrowPanel", "Default"), PanelLayerType.Tutorial, panelProperties));
        }
    }
}
