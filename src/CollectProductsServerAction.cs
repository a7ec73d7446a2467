/*
 * Collects the finished goods of one building's production and applies the result on the client
 * before the server confirms it. Send builds the action and passes it to NetworkService.
 * PredictClient then credits inventory and XP, drops reward pellets and removes the production,
 * recording the recipe, stack amount, per-unit outcomes and total XP in fields. HandleResponse
 * compares the server's figures with those fields and applies only the differences, while
 * RollbackPrediction subtracts the recorded values. On an error or a lost request, the action
 * sends the production, player, farm and inventory info requests again so client state is reloaded
 * from the server.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class CollectProductsServerAction : AServerAction<CollectProductsRequest, CollectProductsResponse>
    {
        /// <summary>
        /// Identify whose production is collected and at which building. Comparing the player id
        /// with PlayerService.MyPlayerId picks the local player's data set or the other player's.
        /// </summary>
        private readonly long playerId;
        private readonly FarmsType farmType;
        private readonly int buildingId;

        /// <summary>
        /// Prediction state written by PredictClient and read back by HandleResponse and
        /// RollbackPrediction, so PredictClient has to run before either of them.
        /// </summary>
        private recipeType predictedRecipe;
        private int predictedAmount;
        private int predictedXp;
        /// <summary>
        /// Buffed amount per single unit for each product resource id, not yet multiplied by
        /// predictedAmount.
        /// </summary>
        private readonly Dictionary<int, int> predictedProductOutcomes = new Dictionary<int, int>();

        /// <summary>
        /// Leaves every id at its default; Send uses the private constructor instead.
        /// </summary>
        public CollectProductsServerAction()
        {
        }

        private CollectProductsServerAction(long playerId, FarmsType farmType, int buildingId, Action successCallback = null, Action<StatusCode> failureCallback = null)
            : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            this.farmType = farmType;
            this.buildingId = buildingId;
        }

        public override int CommandId => 253;

        public override IMessage CreateRequestMessage()
        {
            return new CollectProductsRequest
            {
                PlayerId = playerId,
                FarmId = (int) farmType,
                BuildingId = buildingId
            };
        }

        protected override void PredictClient()
        {
            // The same own-player check is repeated on every lookup, so collecting for another
            // player reads and removes that player's entries.
            ProductionData production = ProductionService.GetProductionData(playerId == PlayerService.MyPlayerId, farmType, buildingId);
            BuildingData buildingData = BuildingService.GetBuilding(playerId == PlayerService.MyPlayerId, farmType, buildingId);
            predictedRecipe = BalancingDataService.GetBalancingData<recipeType>(production.RecipeId);
            predictedAmount = production.Amount;

            foreach (productType product in predictedRecipe.product)
            {
                // Production buff for this product at this building. Its result replaces the
                // recipe amount for each unit of the stack.
                GameBuff gameBuff = BuffService.GetGameBuff(BuffContextType.Production,
                                                            BuffHierarchyType.Building,
                                                            buildingData,
                                                            BuffTargetType.Product,
                                                            product.resourceId);

                int finalProductionAmount;
                int bonusAmount;

                // When a booster is set, its recipe's buffFactorAddition is passed as an extra
                // modification. In both branches the bonus is whatever the buff adds above the
                // base recipe amount.
                if (production.BoosterId > 0)
                {
                    recipeType boosterRecipe = BalancingDataService.GetBalancingData<recipeType>(production.BoosterId);
                    finalProductionAmount = gameBuff.ApplyToWithModificatons(product.amount, 0d, boosterRecipe.buffFactorAddition);
                    bonusAmount = finalProductionAmount - product.amount;
                }
                else
                {
                    finalProductionAmount = gameBuff.ApplyTo(product.amount);
                    bonusAmount = finalProductionAmount - product.amount;
                }

                // Stored per unit, so the later comparison and the rollback both multiply it by
                // predictedAmount.
                predictedProductOutcomes[product.resourceId] = finalProductionAmount;

                ResourcesType resource = (ResourcesType) product.resourceId;
                // Example: recipe amount 10, buffed to 12, stack amount 3, so the inventory rises
                // by 36.
                PlayerInventoryService.IncreaseValue(resource, finalProductionAmount * predictedAmount);

                // Pellets are split into base and bonus parts. With the example above, 30 are
                // dropped as regular and 6 with the bonus flag.
                RewardPelletsService.DropPellet(resource.GetSpriteName(), (finalProductionAmount - bonusAmount) * predictedAmount, buildingData);
                RewardPelletsService.DropPellet(resource.GetSpriteName(), bonusAmount * predictedAmount, buildingData, true);
            }

            // Recipes without an xp entry give 0 XP and skip the bonus block below.
            predictedXp = predictedRecipe.xp != null ? predictedRecipe.xp.amount : 0;
            int xpProductionBonusAmount = 0;

            if (predictedRecipe.xp != null)
            {
                // The bonus is computed from the per-unit XP and then scaled by the stack amount.
                xpProductionBonusAmount = BuffProvider.GetPlayerXpProductionBonusAmount(predictedXp, farmType);
                xpProductionBonusAmount *= predictedAmount;

                RewardPelletsService.DropPellet("XpIcn", xpProductionBonusAmount, buildingData, true);
            }

            // Example: xp 5 and stack 3 drop 15 regular XP. If the bonus call returned 1, the
            // bonus pellet shows 3 and predictedXp ends at 18.
            predictedXp *= predictedAmount;
            RewardPelletsService.DropPellet("XpIcn", predictedXp, buildingData);

            predictedXp += xpProductionBonusAmount;

            PlayerService.AddMyPlayerXp(predictedXp, null);

            // The production entry is removed only after the rewards are credited. The collected
            // event then receives the removed data object.
            ProductionService.RemoveProductionData(playerId == PlayerService.MyPlayerId, farmType, buildingId);
            ProductionService.DispatchProductionCollected(production);
        }

        protected override void RollbackPrediction()
        {
            foreach (productType product in predictedRecipe.product)
            {
                // Falls back to the raw recipe amount when no outcome was recorded for this
                // resource.
                if (!predictedProductOutcomes.TryGetValue(product.resourceId, out int amount))
                {
                    amount = product.amount;
                }

                PlayerInventoryService.DecreaseValue((ResourcesType) product.resourceId, amount * predictedAmount);
            }
            // predictedXp already includes the XP bonus, so the full predicted gain is taken back.
            PlayerService.AddMyPlayerXp(-predictedXp, null);
        }

        /// <summary>
        /// Errors are not reconciled against the prediction. Fresh state is requested from the
        /// server instead.
        /// </summary>
        protected override void HandleError(CollectProductsResponse message, StatusCode statusType)
        {
            ProductionInfoServerAction.Send(playerId, null, null);
            PlayerInfoServerAction.Send(playerId, null, null);
            FarmInfoServerAction.Send(playerId, farmType, null, null);
            InventoryInfoServerAction.Send(playerId, null, null);
        }

        protected override void HandleResponse(CollectProductsResponse message)
        {
            BuildingData buildingData = BuildingService.GetBuilding(playerId == PlayerService.MyPlayerId, farmType, buildingId);
            // message.Xp is compared with the predicted total. Adding the difference makes the net
            // XP change equal the server's value.
            if (message.Xp != predictedXp)
            {
                PlayerService.AddMyPlayerXp(message.Xp - predictedXp, null);

                GGLog.LogWarning($"Collect Product Server Action has mismatch between server and predicted xp value! {message.Xp} <--> {predictedXp}", LogMessageType.Network);
            }

            for (var i = 0; i < message.Product.Count; i++)
            {
                var prefilled = false;
                ItemParam item = message.Product[i];

                // Finds the recipe product with the same resource id. Only the first match is used
                // because of the break.
                for (var j = 0; j < predictedRecipe.product.Length; j++)
                {
                    if (item.TypeId == predictedRecipe.product[j].resourceId)
                    {
                        prefilled = true;

                        productType product = predictedRecipe.product[j];
                        if (!predictedProductOutcomes.TryGetValue(product.resourceId, out int amount))
                        {
                            amount = product.amount;
                        }
                        // Example: the server reports 40, and the prediction was 12 times 3, which
                        // is 36. The delta is 4, so 4 are added and a pellet of 4 drops.
                        long delta = message.Product[i].Amount - amount * predictedAmount;

                        if (delta > 0)
                        {
                            PlayerInventoryService.IncreaseValue((ResourcesType)product.resourceId, delta);

                            RewardPelletsService.DropPellet(((ResourcesType)product.resourceId).GetSpriteName(), delta, buildingData);
                        }

                        if (delta < 0)
                        {
                            PlayerInventoryService.DecreaseValue((ResourcesType)product.resourceId, delta);
                        }

                        if (delta != 0)
                        {
                            GGLog.LogWarning($"Collect Product Server Action has mismatch between server and predicted resource! [{(ResourcesType)product.resourceId}] {message.Product[i].Amount} <--> {amount * predictedAmount}", LogMessageType.Network);
                        }

                        break;
                    }
                }

                // Products the recipe does not list were never predicted, so they are credited in
                // full with their own pellet.
                if (!prefilled)
                {
                    var type = (ResourcesType) item.TypeId;
                    PlayerInventoryService.IncreaseValue(type, item.Amount);
                    RewardPelletsService.DropPellet(type.GetSpriteName(), item.Amount, buildingData);
                }
            }
        }

        /// <summary>
        /// Applies the same server resync as HandleError.
        /// </summary>
        public override void HandleLostRequest()
        {
            ProductionInfoServerAction.Send(playerId, null, null);
            PlayerInfoServerAction.Send(playerId, null, null);
            FarmInfoServerAction.Send(playerId, farmType, null, null);
            InventoryInfoServerAction.Send(playerId, null, null);
        }

        /// <summary>
        /// Entry point for collecting. The prediction and server round trip are driven by
        /// NetworkService.
        /// </summary>
        public static void Send(long playerId, FarmsType farmType, int buildingId, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new CollectProductsServerAction(playerId, farmType, buildingId, successCallback, failureCallback));
        }
    }
}
