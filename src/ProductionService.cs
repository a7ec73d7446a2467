/*
 * Front door for productions. It wraps ProductionModel queries and updates, re-raises the model's
 * events as its own, and builds preview, skip-cost and collect logic from balancing recipes and
 * building buffs. The static constructor subscribes to the model, so the service's added, updated
 * and removed events follow model changes for the local player only. CollectProducts checks
 * storage for each product using the same buff math as CollectProductsServerAction's prediction,
 * and only then sends that action. FinishProduction and DispatchProductionCollected raise events
 * that have no model counterpart.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Service tat handles all types of productions like farms, mines, training center, research, ...<br/>
    /// This service listens to the ProductionModel, don't dispatch global events without having it reflected in the model.
    /// </summary>
    public static class ProductionService
    {
        /// <summary>
        /// Runs once before the class is first used. Without these subscriptions the service events
        /// would never fire.
        /// </summary>
        static ProductionService()
        {
            ProductionModel.ProductionAdded += OnProductionAdded;
            ProductionModel.ProductionUpdated += OnProductionUpdated;
            ProductionModel.ProductionRemoved += OnProductionRemoved;
        }

        public static event Action<ProductionData> ProductionAdded;
        public static event Action<ProductionData> ProductionUpdated;
        public static event Action<bool, FarmsType, int> ProductionRemoved;
        public static event Action<ProductionData> ProductionFinished;
        public static event Action<ProductionData> ProductionCollected;

        private static void OnProductionUpdated(ProductionData productionData)
        {
            ProductionUpdated.Dispatch(productionData);
        }

        private static void OnProductionAdded(ProductionData productionData)
        {
            ProductionAdded.Dispatch(productionData);
        }

        private static void OnProductionRemoved(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            ProductionRemoved.Dispatch(isMyPlayer, farmType, buildingId);
        }

        /// <summary>
        /// Raised by CollectProductsServerAction after the collected production has been removed
        /// from the model.
        /// </summary>
        public static void DispatchProductionCollected(ProductionData productionData)
        {
            ProductionCollected.Dispatch(productionData);
        }

        public static ProductionPreviewData GetProductionPreview(BuildingData building, int recipeId)
        {
            recipeType balancingRecipe = BalancingDataService.GetBalancingData<recipeType>(recipeId);

            var productionTime = 0;
            // Recipes that ignore production time preview 0. Otherwise the time buff is looked up
            // with the first product's resource id, and recipes without products use the raw time.
            if (!balancingRecipe.ignoreProductionTime)
            {
                if (balancingRecipe.product == null || balancingRecipe.product.Length <= 0)
                {
                    productionTime = balancingRecipe.productionTime;
                }
                else
                {
                    GameBuff gameBuff = BuffService.GetGameBuff(BuffContextType.Production, BuffHierarchyType.Building, building, BuffTargetType.Time, balancingRecipe.product[0].resourceId);
                    productionTime = gameBuff.ApplyTo(balancingRecipe.productionTime);
                }
            }

            var previewData = new ProductionPreviewData
            {
                RecipeId = recipeId,
                MaxStackSize = balancingRecipe.maxStackSize,
                StackSize = 1,
                ProductionTime = productionTime
            };

            if (balancingRecipe.xp != null)
            {
                previewData.Xp = balancingRecipe.xp.amount;
            }

            // One cost buff with target id 0 applies only to costs whose type is "productionCost".
            // Other costs keep their recipe amount.
            GameBuff productionCostDiscount = BuffService.GetGameBuff(BuffContextType.Production, BuffHierarchyType.Building, building, BuffTargetType.Cost, 0);
            // The array has the recipe's cost count. A repeated resource is added onto its earlier
            // slot and leaves its own slot null, so wood 10, stone 5, wood 4 becomes wood 14,
            // stone 5, null. Readers have to skip null entries.
            previewData.Costs = new costType[balancingRecipe.cost.Length];

            for (var i = 0; i < balancingRecipe.cost.Length; i++)
            {
                costType cost = balancingRecipe.cost[i];
                var finalCostAmount = cost.amount;

                if (balancingRecipe.cost[i].type == "productionCost")
                {
                    finalCostAmount = productionCostDiscount.ApplyTo(finalCostAmount);
                }

                var found = false;
                // Costs[i] is still null at this point, so only earlier slots can match.
                for (var j = 0; j < previewData.Costs.Length; j++)
                {
                    if (previewData.Costs[j] != null && previewData.Costs[j].resourceId == cost.resourceId)
                    {
                        previewData.Costs[j].amount += finalCostAmount;
                        found = true;
                    }
                }

                if (!found)
                {
                    previewData.Costs[i] = new costType
                    {
                        amountSpecified = true,
                        resourceIdSpecified = true,
                        resourceId = cost.resourceId,
                        amount = finalCostAmount,
                    };
                }
            }

            // Products are copied into new objects. Products stays null when the recipe lists
            // none.
            if (balancingRecipe.product != null && balancingRecipe.product.Length > 0)
            {
                previewData.Products = new productType[balancingRecipe.product.Length];

                for (var i = 0; i < balancingRecipe.product.Length; i++)
                {
                    previewData.Products[i] = new productType
                    {
                        amountSpecified = true,
                        resourceIdSpecified = true,
                        amount = balancingRecipe.product[i].amount,
                        resourceId = balancingRecipe.product[i].resourceId,
                    };
                }
            }

            return previewData;
        }

        public static int GetCurrentProductionSkipCosts(ProductionData production)
        {
            // Whole minutes are rounded up, then the factor is applied and rounded up again.
            // Example: 150 becomes 2.5 and then 3, and with a factor of 2 the cost is 6.
            var remainingTimeInMinutes = Math.Ceiling(production.RemainingTime.RemainingTime / 60f);
            var base10SkipCost = Math.Ceiling((remainingTimeInMinutes * BalancingDataService.Constants.skipProductionFactor));

            var finalCost = Convert.ToInt32(base10SkipCost);

            return finalCost;
        }

        public static ProductionData GetProductionData(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            return ProductionModel.GetProductionData(isMyPlayer, farmType, buildingId);
        }

        public static bool IsRecipeSomewhereInState(bool isMyPlayer, int recipeId, ProductionState productionState)
        {
            return ProductionModel.IsRecipeSomewhereInState(isMyPlayer, recipeId, productionState);
        }
        
        /// <summary>
        /// Marks the production complete by setting remaining time to zero while keeping the total,
        /// so its state becomes Done. The same object is changed in place, and the model raises no
        /// Updated event.
        /// </summary>
        public static void FinishProduction(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            ProductionData productionData = GetProductionData(isMyPlayer, farmType, buildingId);

            if (productionData != null)
            {
                productionData.RemainingTime = new ProgressTime(0, productionData.RemainingTime.TotalTime);
                ProductionFinished.Dispatch(productionData);
            }
            else
            {
                GGLog.LogWarning("No production found for FarmID: " + farmType + "; BuildingID: " + buildingId, LogMessageType.GamePlay);
            }
        }

        /// <summary>
        /// Get the production from the given {@code farmType} with the shortest remaining time.
        /// </summary>
        /// <returns>Can be null if no production was found.</returns>
        public static ProductionData GetShortestProductionDataByFarmType(bool isMyPlayer, FarmsType farmType)
        {
            return ProductionModel.GetShortestProductionData(isMyPlayer, farmType);
        }

        public static void AddProductionData(bool isMyPlayer, ProductionData productionData)
        {
            // Entries with RecipeId 0 or below are ignored. The model's own AddProductionData
            // accepts any id.
            if(productionData.RecipeId > 0)
            {
                ProductionModel.AddProductionData(isMyPlayer, productionData);
            }
        }

        public static void SetProductionData(bool isMyPlayer, ProductionData productionData)
        {
            ProductionModel.SetProductionData(isMyPlayer, productionData);
        }

        public static void RemoveProductionData(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            ProductionModel.RemoveProductionData(isMyPlayer, farmType, buildingId);
        }

        public static void SetProductionData(bool isMyPlayer, IList<ProductionData> productionData)
        {
            ProductionModel.SetProductionData(isMyPlayer, productionData);
        }

        public static void RemovePlayerProductionData(bool isMyPlayer)
        {
            ProductionModel.RemovePlayerProductionData(isMyPlayer);
        }

        /// <summary>
        /// Returns without effect if the production is null or still running. Each product's buffed
        /// total is checked in recipe order, and the first one that does not fit stops the
        /// collection without sending anything. The retry callback runs this method again with the
        /// same arguments, so after a quick sell the whole check repeats. The request uses the
        /// local player id and buildingData's farm and building.
        /// </summary>
        public static void CollectProducts(ProductionData productionData, BuildingData buildingData, bool showDialogs = true, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            if (productionData == null || productionData.RemainingTime.RemainingTime > 0)
            {
                return;
            }

            recipeType balancingRecipe = BalancingDataService.GetBalancingData<recipeType>(productionData.RecipeId);

            foreach (productType product in balancingRecipe.product)
            {
                var resourceType = (ResourcesType) product.resourceId;
                GameBuff gameBuff = BuffService.GetGameBuff(BuffContextType.Production, BuffHierarchyType.Building, buildingData, BuffTargetType.Product, product.resourceId);

                int finalAmount;

                if (productionData.BoosterId > 0)
                {
                    recipeType boosterRecipe = BalancingDataService.GetBalancingData<recipeType>(productionData.BoosterId);
                    // Uses the same formula as PredictClient, so the storage check matches the
                    // amount the prediction credits.
                    finalAmount = gameBuff.ApplyToWithModificatons(product.amount, 0d, boosterRecipe.buffFactorAddition);
                }
                else
                {
                    finalAmount = gameBuff.ApplyTo(product.amount);
                }

                // Scaled by the stack amount, so a buffed 12 with Amount 3 must fit 36 units.
                finalAmount *= productionData.Amount;

                if (!CanCollectResource(showDialogs, resourceType, finalAmount, () => CollectProducts(productionData, buildingData, showDialogs, successCallback, failureCallback)))
                {
                    return;
                }
            }

            HapticFeedbackService.Trigger(HapticFeedbackType.ImpactMedium);
            CollectProductsServerAction.Send(PlayerService.MyPlayerId, buildingData.FarmType, buildingData.BuildingId, successCallback, failureCallback);
        }

        /// <summary>
        /// The resource fits when free capacity is greater than or equal to the amount. With
        /// dialogs on, a resource with a sell value opens a quick-sell dialog whose success action
        /// is the callback. Otherwise a storage-full confirmation opens that does not use the
        /// callback. Returns false whenever the resource does not fit, whether or not a dialog
        /// opened.
        /// </summary>
        public static bool CanCollectResource(bool showDialogs, ResourcesType resource, int amount, Action callback = null)
        {
            var canCollect = PlayerInventoryService.GetFreeStorageCapacity(resource) >= amount;

            if (!canCollect)
            {
                if (showDialogs)
                {
                    resourceType config = BalancingDataService.GetBalancingData<resourceType>((int)resource);
                    if (config.sellValue.amountSpecified)
                    {
                        UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.QuickSellDialogIdentifier, new QuickSellDialogProperties
                        {
                            Resource = resource,
                            CollectableAmount = amount,
                            SuccessSellAction = callback,
                        }, DialogPriority.Foreground));
                    }
                    else
                    {
                        UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties
                        {
                            BodyText = Core.Localization.Localize.Text("storageFull_title", resource),
                            HeaderText = Core.Localization.Localize.Text("storageFull_title"),
                            IsCloseButtonVisible = true,
                            IsConfirmButtonVisible = true
                        }, DialogPriority.Foreground));
                    }
                }
                
                return false;
            }

            return true;
        }
    }
}
