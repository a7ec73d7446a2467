/*
 * Shows a building's stats level by level in a scrolling table: header icons in the widgets, then
 * one row per balancing stage. A building whose stages list recipes is treated as a producer. Its
 * recipe list comes from the last stage, the chosen recipe is tracked by its sort order, and each
 * stage's row shows the inputs, production time, outputs and XP of the recipe with that sort
 * order. Other buildings show columns for workers, happiness, storage and construction buff. The
 * previous and next buttons cycle the recipe index and rebuild the table, and they are wired only
 * between show and hide.
 */
using System.Collections.Generic;
using System.Linq;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Localize = Core.Localization.Localize;
using Protobuf = PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class BuildingInfoDialog : ADialogView<BuildingInfoProperties>
    {
        [SerializeField]
        private TMP_Text recipeTitle;
        
        [SerializeField]
        private Image recipeImage;

        [SerializeField]
        private Button previousRecipeButton;

        [SerializeField]
        private Button nextRecipeButton;
        
        [SerializeField]
        private PageableTextWidget speechBubbleText;

        [SerializeField]
        private BuildingInfoScrollerController scrollerController;

        [SerializeField]
        private DialogInfoWidget[] widgets;

        /// <summary>
        /// Recipes of the last stage, sorted in ascending order by RecipeComparer; index points
        /// into this array and wraps at both ends.
        /// </summary>
        private RecipesType[] Recipes;
        /// <summary>
        /// Set by SetRecipeTitle. Its sortOrder selects which recipe of each stage the stats use,
        /// so it must be set before ProductionBuilding or the resource collectors run.
        /// </summary>
        private recipeType currentRecipe;
        private int index;

        protected override void DialogLoad()
        {
            base.DialogLoad();

            scrollerController.Init();
            speechBubbleText.Init();
        }

        protected override void DialogUnload()
        {
            speechBubbleText.Dispose();
        }

        protected override void DialogShow()
        {
            base.DialogShow();
            
            // Each showing starts on the first recipe, which PropertiesUpdated also uses for the
            // title.
            index = 0;
            
            previousRecipeButton.onClick.AddListener(OnPreviousRecipeButtonPressed);
            nextRecipeButton.onClick.AddListener(OnNextRecipeButtonPressed);
            
            scrollerController.Activate(true);
        }

        protected override void DialogHide()
        {
            base.DialogHide();
            
            previousRecipeButton.onClick.RemoveListener(OnPreviousRecipeButtonPressed);
            nextRecipeButton.onClick.RemoveListener(OnNextRecipeButtonPressed);

            scrollerController.Activate(false);
        }
        
        protected override void PropertiesUpdated(BuildingInfoProperties newProperties)
        {
            base.PropertiesUpdated(newProperties);
            
            var building = BalancingDataService.GetBalancingData<buildingType>(newProperties.BuildingId);

            var stageLength = building.stage.Length;
            var dataList = new List<BuildingInfoVO>(stageLength);
            
            if (CanProduce(building))
            { 
                // Only the last stage's recipes drive the selector. Earlier stages are matched to
                // the choice by sort order, so a stage without a matching recipe gets a row of
                // empty cells.
                Recipes = SortRecipes(BuildingBuilder.ParseRecipes(building.stage[stageLength - 1].recipeIDs));

                // SetRecipeTitle runs first because it sets currentRecipe, which
                // ProductionBuilding compares against.
                SetRecipeTitle(newProperties.BuildingId, Recipes[0]);
                ProductionBuilding(stageLength, building, dataList, newProperties.HighlightStages);
                
                // The paging buttons appear only when there is more than one recipe to cycle
                // through.
                nextRecipeButton.gameObject.SetActive(Recipes.Length > 1);
                previousRecipeButton.gameObject.SetActive(Recipes.Length > 1);
            }
            else
            {
                NormalBuilding(stageLength, building, dataList, newProperties.HighlightStages);

                recipeImage.gameObject.SetActive(false);
                recipeTitle.text = Localize.Text(building.locaKey);
                
                nextRecipeButton.gameObject.SetActive(false);
                previousRecipeButton.gameObject.SetActive(false);
            }
            
            scrollerController.SetData(dataList);

            // The description key is the building's loca key with "_desc" appended, and paging
            // resets so a new building opens on its first page.
            speechBubbleText.SetText(Localize.Text(building.locaKey + "_desc"));
            speechBubbleText.ResetPaging();
        }

        private void NormalBuilding(int stageLength, buildingType buildingData, 
            ICollection<BuildingInfoVO> dataList, IReadOnlyList<int> stageToHighlight)
        {
            GetBuildingAttributes(buildingData, out var hasWorkers, out var hasHappiness, out var hasStorage, out var hasConstructionBuff);

            // Header icon names in column order: workers, happiness, storage, construction time.
            // Each one appears only if some stage has a value for it, and the values for each
            // stage below are added in the same order so the cells line up.
            var labels = new List<string>();
            
            if (hasWorkers)
            {
                labels.Add("WorkersIcn");
            }
            
            if (hasHappiness)
            {
                labels.Add("HappinessPositiveIcn");
            }
            
            if (hasStorage)
            {
                labels.Add("StorageIcn");
            }

            if (hasConstructionBuff)
            {
                labels.Add("ConstructionTimeIcn");
            }

            // One widget per header column, with a divider after every column except the last;
            // unused widgets are hidden. For example, 3 labels and 5 widgets activate widgets 0 to
            // 2, put dividers on 0 and 1, and hide 3 and 4.
            for (var i = 0; i < widgets.Length; i++)
            {
                var widget = widgets[i];

                if (i < labels.Count)
                {
                    widget.SetSprite(labels[i]);
                    widget.SetActive(true);
                    widget.ShowDevider(i < labels.Count - 1);
                }
                else
                {
                    widget.SetActive(false);
                }
            }

            for (var i = 0; i < stageLength; i++)
            {
                var stage = buildingData.stage[i];

                // Each row gets a new list, because every BuildingInfoVO keeps its own Values.
                labels = new List<string>(labels.Count);
                
                if (hasWorkers)
                {
                    labels.Add(Localize.Number(stage.workers));
                }
                
                if (hasHappiness)
                {
                    labels.Add(Localize.Number(stage.happiness));
                }
                
                if (hasStorage)
                {
                    labels.Add(Localize.Number(stage.storageCapacity));
                }
                
                if (hasConstructionBuff)
                {
                    // Math.Min clamps a positive factorAddition to 0, so -0.2 is shown as it is
                    // and 0.1 shows as 0. This matches GetBuildingAttributes, which adds the
                    // column only for negative values.
                    labels.Add(Localize.Percentage(System.Math.Min(stage.buff.factorAddition, 0)));
                }
                
                dataList.Add(new BuildingInfoVO
                {
                    Level = stage.level,
                    Values = labels,
                    IsHighlighted = isStageHighlighted(stage.level, stageToHighlight)
                });
            }
        }

        private void ProductionBuilding(int stageLength, buildingType buildingData,
            ICollection<BuildingInfoVO> dataList, IReadOnlyList<int> stageToHighlight)
        {
            var labels = new List<string>();
            
            var hasXp = HasXp(buildingData);
            // Output and input columns are the union of all stages for the selected recipe, so
            // every row has the same number of cells.
            var outputResources = GetAllOutcomeResources(stageLength, buildingData);
            var inputResources = GetAllIncomeResources(stageLength, buildingData);

            // Sprites
            
            for (var i = 0; i < inputResources.Count; i++)
            {
                // Header order is every input resource, then the time icon, then every output
                // resource, then XP. The stats rows below add their values in exactly this order.
                labels.Add(inputResources[i].GetSpriteName());
            }
            
            labels.Add("TimeIcn");

            for (var i = 0; i < outputResources.Count; i++)
            {
                labels.Add(outputResources[i].GetSpriteName());
            }

            if (hasXp)
            {
                labels.Add("XpIcn");
            }
            
            // Same widget layout rule as in NormalBuilding.
            for (var i = 0; i < widgets.Length; i++)
            {
                var widget = widgets[i];

                if (i < labels.Count)
                {
                    widget.SetSprite(labels[i]);
                    widget.SetActive(true);
                    widget.ShowDevider(i < labels.Count - 1);
                }
                else
                {
                    widget.SetActive(false);
                }
            }
            
            // Stats
            for (var i = 0; i < stageLength; i++)
            {
                var stage = buildingData.stage[i];

                labels = new List<string>(outputResources.Count + inputResources.Count);
                
                // Takes this stage's recipe whose sort order equals the selected one. If several
                // match, the last one wins, and recipes without a specified sort order never
                // match.
                var recipes = SortRecipes(BuildingBuilder.ParseRecipes(stage.recipeIDs));
                recipeType recipeData = null;
                
                for (var j = 0; j < recipes.Length; j++)
                {
                    var item = BalancingDataService.GetBalancingData<recipeType>((int)recipes[j]);

                    if (item.sortOrderSpecified && item.sortOrder == currentRecipe.sortOrder)
                    {
                        recipeData = item;
                    }
                }
                
                if (recipeData != null)
                {
                    for (var j = 0; j < inputResources.Count; j++)
                    {
                        // An input this recipe does not consume still gets an empty cell, which
                        // keeps the columns aligned.
                        if (!TryAddIncomeProduct(buildingData, recipeData, inputResources[j], labels))
                        {
                            labels.Add(Localize.Text("value_empty"));
                        }
                    }
                    
                    // A recipe that sets ignoreProductionTime shows a zero duration.
                    labels.Add(Localize.Duration(recipeData.ignoreProductionTime ? 0 : recipeData.productionTime));

                    for (var j = 0; j < outputResources.Count; j++)
                    {
                        if (!TryAddOutcomeProduct(buildingData, recipeData, outputResources[j], labels))
                        {
                            labels.Add(Localize.Text("value_empty"));
                        }
                    }
                    
                    if (hasXp)
                    {
                        // The XP buff is looked up at the BuildingGroup level, while the cost and
                        // product buffs in the Try helpers use the Building level.
                        var buff = BuffService.GetGameBuff(Protobuf.BuffContextType.Production,
                            Protobuf.BuffHierarchyType.BuildingGroup, FarmService.CurrentFarmType,
                            buildingData, Protobuf.BuffTargetType.Xp, 0);

                        // The bonus is the buffed amount minus the base. For example, a base of 10
                        // buffed to 13 shows "10" followed by the add text for 3; with no bonus or
                        // a reduction, only the base is shown.
                        var nominal = buff.ApplyTo(recipeData.xp.amount) - recipeData.xp.amount;

                        labels.Add(nominal > 0
                            ? $"{Localize.Number(recipeData.xp.amount)}{Localize.Text("value_nominal_add", Localize.Number(nominal))}"
                            : Localize.Number(recipeData.xp.amount));
                    }
                }
                else
                {
                    // With no matching recipe, the row gets one empty cell per header column so it
                    // still lines up.
                    for (var j = 0; j < inputResources.Count; j++)
                    {
                        labels.Add(Localize.Text("value_empty"));
                    }
                    
                    labels.Add(Localize.Text("value_empty"));

                    for (var j = 0; j < outputResources.Count; j++)
                    {
                        labels.Add(Localize.Text("value_empty"));
                    }
                    
                    if (hasXp)
                    {
                        labels.Add(Localize.Text("value_empty"));
                    }
                }
                
                dataList.Add(new BuildingInfoVO
                {
                    Level = stage.level,
                    Values = labels,
                    IsHighlighted = isStageHighlighted(stage.level, stageToHighlight)
                });
            }
        }

        /// <summary>
        /// True when the stage level appears in the list; a null or empty list highlights nothing.
        /// </summary>
        private static bool isStageHighlighted(int currentStage, IReadOnlyList<int> stageToHighlight)
        {
            if (stageToHighlight is not null && stageToHighlight.Count > 0)
            {
                for (var i = 0; i < stageToHighlight.Count; i++)
                {
                    if (currentStage == stageToHighlight[i])
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Merges the recipe's costs by resource id, buffing only the costs typed "productionCost",
        /// then adds the merged amount for the requested resource. Returns false when nothing was
        /// added, and the caller then inserts an empty cell.
        /// </summary>
        private static bool TryAddIncomeProduct(buildingType building, recipeType recipeData, ResourcesType resource, ICollection<string> values)
        {
            var added = false;
            var costLength = recipeData.cost.Length;
            // Parallel to the cost array. A repeated resource adds into the slot where it first
            // appeared and leaves its own slot null; with no buff, costs [wood 5, stone 2, wood 3]
            // become [wood 8, stone 2, null].
            var extendedCost = new costType[costLength];
            
            for (var j = 0; j < costLength; j++)
            {
                var cost = recipeData.cost[j];
                var resourceData = BalancingDataService.GetBalancingData<resourceType>(cost.resourceId);
                
                var buff = BuffService.GetGameBuff(Protobuf.BuffContextType.Production,
                    Protobuf.BuffHierarchyType.Building, FarmService.CurrentFarmType,
                    building, Protobuf.BuffTargetType.Cost, resourceData.id);

                var amount = cost.amount;

                // Costs of any other type keep their raw amount.
                if (cost.type == "productionCost")
                {
                    amount = buff.ApplyTo(amount);
                }

                var added2 = false;

                for (var k = 0; k < costLength; k++)
                {
                    var item = extendedCost[k];

                    if (item != null && item.resourceId == cost.resourceId)
                    {
                        extendedCost[k].amount += amount;
                        added2 = true;
                    }
                }

                if (!added2)
                {
                    extendedCost[j] = new costType
                    {
                        amountSpecified = true,
                        resourceIdSpecified = true,
                        resourceId = cost.resourceId,
                        amount = amount
                    };
                }
            }
                    
            for (var j = 0; j < costLength; j++)
            {
                var item = extendedCost[j];

                if (item == null)
                {
                    continue;
                }
                
                var resourceData = BalancingDataService.GetBalancingData<resourceType>(item.resourceId);

                if (resourceData.Id == (int)resource)
                {
                    // The first merged entry is skipped when its amount is zero or less, but later
                    // entries are shown even at zero. Positive amounts use the subtract format and
                    // others use the plain number.
                    if (j > 0 || item.amount > 0)
                    {
                        values.Add(item.amount > 0 ? Localize.Text("value_nominal_subtract", Localize.Number(item.amount)) : Localize.Number(item.amount));
                        added = true;
                    }
                }
            }
            
            return added;
        }

        /// <summary>
        /// Shows the first product whose resource matches. A positive bonus from the Building-level
        /// product buff is appended after the base amount, and false means the recipe makes none of
        /// that resource.
        /// </summary>
        private static bool TryAddOutcomeProduct(buildingType building, recipeType recipeData, ResourcesType resource, ICollection<string> values)
        {
            foreach (var product in recipeData.product)
            {
                var resourceData = BalancingDataService.GetBalancingData<resourceType>(product.resourceId);

                if (resourceData.Id == (int)resource)
                {
                    var buff = BuffService.GetGameBuff(Protobuf.BuffContextType.Production,
                        Protobuf.BuffHierarchyType.Building, FarmService.CurrentFarmType,
                        building, Protobuf.BuffTargetType.Product, resourceData.id);

                    var nominal = buff.ApplyTo(product.amount) - product.amount;

                    values.Add(nominal > 0
                        ? $"{Localize.Number(product.amount)}{Localize.Text("value_nominal_add", Localize.Number(nominal))}"
                        : Localize.Number(product.amount));
                    
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects the output resources of the selected recipe across all stages, in first-seen
        /// order and without duplicates; these become the output columns.
        /// </summary>
        private List<ResourcesType> GetAllOutcomeResources(int stageLength, buildingType buildingData)
        {
            var values = new List<ResourcesType>();
            
            for (var i = 0; i < stageLength; i++)
            {
                var stage = buildingData.stage[i];
                var recipes = SortRecipes(BuildingBuilder.ParseRecipes(stage.recipeIDs));
                
                recipeType recipeData = null;

                for (var j = 0; j < recipes.Length; j++)
                {
                    var item = BalancingDataService.GetBalancingData<recipeType>((int)recipes[j]);

                    if (item.sortOrderSpecified && item.sortOrder == currentRecipe.sortOrder)
                    {
                        recipeData = item;
                    }
                }

                if (recipeData != null)
                {
                    for (var j = 0; j < recipeData.product.Length; j++)
                    {
                        var cost = recipeData.product[j];
                        var resourceData = BalancingDataService.GetBalancingData<resourceType>(cost.resourceId);
                        
                        var resource = (ResourcesType)resourceData.Id;

                        if (!values.Contains(resource))
                        {
                            values.Add(resource);
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Looks up each recipe's balancing data, orders it with RecipeComparer in ascending order,
        /// and writes the ids back into the same array, which is then returned.
        /// </summary>
        private static RecipesType[] SortRecipes(RecipesType[] recipes)
        {
            var values = new List<recipeType>();
            var count = recipes.Length;
            
            for (var i = 0; i < count; i++)
            {
                var recipe = recipes[i];
                values.Add(BalancingDataService.GetBalancingData<recipeType>((int)recipe));
            }
            
            values.Sort(new RecipeComparer(SortOrderType.Ascending));

            for (var i = 0; i < count; i++)
            {
                recipes[i] = (RecipesType)values[i].id;
            }
            
            return recipes;
        }

        /// <summary>
        /// Collects input columns the same way from costs, but leaves out a recipe's first cost
        /// when its raw amount is not positive, like the first-entry rule in TryAddIncomeProduct.
        /// </summary>
        private List<ResourcesType> GetAllIncomeResources(int stageLength, buildingType buildingData)
        {
            var values = new List<ResourcesType>();
            
            for (var i = 0; i < stageLength; i++)
            {
                var stage = buildingData.stage[i];
                var recipes = SortRecipes(BuildingBuilder.ParseRecipes(stage.recipeIDs));
                
                recipeType recipeData = null;
                
                for (var j = 0; j < recipes.Length; j++)
                {
                    var item = BalancingDataService.GetBalancingData<recipeType>((int)recipes[j]);

                    if (item.sortOrderSpecified && item.sortOrder == currentRecipe.sortOrder)
                    {
                        recipeData = item;
                    }
                }
        
                if (recipeData != null)
                {
                    for (var j = 0; j < recipeData.cost.Length; j++)
                    {
                        var cost = recipeData.cost[j];
                        var resourceData = BalancingDataService.GetBalancingData<resourceType>(cost.resourceId);

                        var resource = (ResourcesType)resourceData.Id;

                        if (!values.Contains(resource))
                        {
                            if (j > 0 || cost.amount > 0)
                            {
                                values.Add(resource);
                            }
                        }
                    }
                }
            }

            return values;
        }

        private void OnPreviousRecipeButtonPressed()
        {
            // Wraps backwards: with 3 recipes, index 0 becomes -1 and is set to 2.
            index--;

            if (index < 0)
            {
                index = Recipes.Length - 1;
            }
            
            UpdateProduction(oldProperties.BuildingId);
        }

        private void OnNextRecipeButtonPressed()
        {
            index++;

            // Wraps forwards: with 3 recipes, index 2 becomes 3, which is past the last index, so
            // it resets to 0.
            if (index > Recipes.Length - 1)
            {
                index = 0;
            }

            UpdateProduction(oldProperties.BuildingId);
        }

        /// <summary>
        /// Rebuilds only the production table for the current index. The title is set first so
        /// currentRecipe is set before the rows; the description and button visibility stay as they
        /// were.
        /// </summary>
        private void UpdateProduction(int buildingId)
        {
            var building = BalancingDataService.GetBalancingData<buildingType>(buildingId);
            var stageLength = building.stage.Length;
            var dataList = new List<BuildingInfoVO>(stageLength);

            SetRecipeTitle(buildingId, Recipes[index]);
            ProductionBuilding(stageLength, building, dataList, oldProperties.HighlightStages);
            
            scrollerController.SetData(dataList);
        }

        private void SetRecipeTitle(int buildingId, RecipesType recipesType)
        {
            currentRecipe = BalancingDataService.GetBalancingData<recipeType>((int)recipesType);

            // Maps the building and recipe to the resource whose sprite and localized name become
            // the recipe title.
            var shornResource = FarmAssetConfiguration.GetShownResourceFromRecipeId(buildingId, currentRecipe.id);
            var resourceData = BalancingDataService.GetBalancingData<resourceType>((int)shornResource);

            SpriteService.ApplySprite(((ResourcesType)resourceData.Id).GetSpriteName(), ref recipeImage);

            recipeTitle.text = Localize.Text(resourceData.locaKey);
            recipeImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// Null gives false; otherwise true as soon as any stage has a non-empty recipe id string.
        /// </summary>
        private static bool CanProduce(buildingType building)
        {
            if (building is not null)
            {
                for (var i = 0; i < building.stage.Length; i++)
                {
                    var stage = building.stage[i];
                    
                    if (!string.IsNullOrEmpty(stage.recipeIDs))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// Checks every recipe of every stage, not just the selected one, so the XP column can
        /// appear while the selected recipe shows 0 in it.
        /// </summary>
        private static bool HasXp(buildingType building)
        {
            for (var i = 0; i < building.stage.Length; i++)
            {
                var stage = building.stage[i];
                
                var recipes = BuildingBuilder.ParseRecipes(stage.recipeIDs);

                foreach (var recipe in recipes)
                {
                    var recipeData = BalancingDataService.GetBalancingData<recipeType>((int) recipe);

                    if (recipeData.xp.amount > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each flag turns on if any stage qualifies. Happiness counts any non-zero value, workers
        /// and storage need positive values, and the construction buff needs a negative
        /// factorAddition.
        /// </summary>
        private static void GetBuildingAttributes(buildingType building, out bool hasWorkers, out bool hasHappiness, out bool hasStorage, out bool hasConstructionBuff)
        {
            hasWorkers = hasHappiness = hasStorage = hasConstructionBuff = false;

            if (building is not null)
            {
                for (var i = 0; i < building.stage.Length; i++)
                {
                    var stage = building.stage[i];
                    
                    if (!hasHappiness && stage.happiness != 0)
                    {
                        hasHappiness = true;
                    }
                    
                    if (!hasWorkers && stage.workers > 0)
                    {
                        hasWorkers = true;
                    }

                    if (!hasStorage && stage.storageCapacity > 0)
                    {
                        hasStorage = true;
                    }

                    if (!hasConstructionBuff && stage.buff.factorAddition < 0)
                    {
                        hasConstructionBuff = true;
                    }
                }
            }
        }
    }
}
