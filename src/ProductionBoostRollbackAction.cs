/*
 * Predicts a production boost by setting the booster id and, for recipes that skip production,
 * dropping the remaining time to 0, and undoes both if the server rejects it. ApplyPrediction
 * caches the remaining time and a timestamp, which RollbackPrediction uses to restore the time
 * minus what passed in between. Both push the changed data through ProductionService, telling it
 * whether the production belongs to the local player. A server reply needs no correction.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class ProductionBoostRollbackAction : IRollbackServerAction
    {
        private readonly ProductionData production;
        private readonly recipeType boostRecipe;
        private readonly long playerId;

        /// <summary>
        /// Set only by ApplyPrediction for recipes that skip production, and read only by
        /// RollbackPrediction for the same kind of recipe.
        /// </summary>
        private float previousRemainingTimeCached;
        private float previousRemainingTimeTimestamp;

        public ProductionBoostRollbackAction(ProductionData production, recipeType boostRecipe, long playerId)
        {
            this.production = production;
            this.boostRecipe = boostRecipe;
            this.playerId = playerId;
        }
        
        public void ApplyPrediction()
        {
            production.BoosterId = boostRecipe.Id;
            if (boostRecipe.skipProduction)
            {
                previousRemainingTimeCached = production.RemainingTime.RemainingTime; // We'll use this to undo the effect of clientside time passing in case of failure, see RollbackPrediction.
                previousRemainingTimeTimestamp = TimeUtil.RealTimeSinceStartup;
                production.RemainingTime.UpdateRemainingTime(0);
            }
            
            ProductionService.SetProductionData(PlayerService.MyPlayerId == playerId, production);
        }

        public void RollbackPrediction()
        {
            production.BoosterId = 0;
            if (boostRecipe.skipProduction)
            {
                // Example: 30 s cached and the failure arrives 5 s later gives 25 s; if 40 s have
                // passed the result is clamped to 0.
                float interval = TimeUtil.RealTimeSinceStartup - previousRemainingTimeTimestamp;
                float adjustedTime = UnityEngine.Mathf.Max(previousRemainingTimeCached - interval, 0);
                production.RemainingTime.UpdateRemainingTime(adjustedTime);
            }
            
            // Passes whether the production belongs to the local player, compared by player id.
            ProductionService.SetProductionData(PlayerService.MyPlayerId == playerId, production);
        }

        /// <summary>
        /// Success keeps the predicted state, so nothing needs changing here.
        /// </summary>
        public void OnHandleServerResponse(IMessage message)
        {
        }
    }
}
