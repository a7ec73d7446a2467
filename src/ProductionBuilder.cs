/*
 * Turns a server ProductionParam into client ProductionData by looking up its recipe in the
 * balancing data. Returns null for an unknown recipe id, so callers have to handle null.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class ProductionBuilder
    {
        public static ProductionData Build(bool isMyPlayer, ProductionParam productionParam)
        {
            recipeType balancingRecipe = BalancingDataService.GetBalancingData<recipeType>(productionParam.RecipeId);
            if (balancingRecipe == null)
            {
                GGLog.LogWarning("ProductionBuilder - No balancing entry found for recipe id: " + productionParam.RecipeId, LogMessageType.Balancing);
                return null;
            }

            // The total time is zero for recipes that ignore production time. Otherwise it is the
            // per-unit time multiplied by the stack amount, so 60 and 4 give 240. The remaining
            // time is taken as sent by the server.
            var data = new ProductionData(isMyPlayer, (FarmsType) productionParam.FarmId, productionParam.BuildingId)
            {
                RemainingTime = new ProgressTime(productionParam.RemainingTime, balancingRecipe.ignoreProductionTime ? 0 : balancingRecipe.productionTime * productionParam.Amount),
                RecipeId = productionParam.RecipeId,
                Amount = productionParam.Amount,
                RecipeVisualName = FarmAssetConfiguration.GetRecipeOverlayName(balancingRecipe),
                BoosterId = productionParam.BoosterId
            };

            return data;
        }
    }
}
