/*
 * Requests a boost for a running production in one farm building and brings local production data
 * into line with the server's answer. Send wraps the player, farm, boost and building in an action
 * and hands it to NetworkService.Request. CreateRequestMessage copies those four values into the
 * request. SetUpRollbackActions pairs the locally running production with the boost's balancing
 * cost, so both can be restored. HandleResponse rewrites local production only when it is missing
 * or holds another booster id, and HandleError asks for fresh production and inventory data.
 */
using System.Collections.Generic;
using Google.Protobuf;

using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using StatusCode = PELSALIA.AoK.Generated.Protobuf.StatusCode;

namespace PELSALIA.AoK
{
    public class BoostProduceServerAction : AServerAction<BoostProduceRequest, BoostProduceResponse>
    {
        public override int CommandId => (int)CommandIdType.FacilityProducingBoost;


        private readonly long playerId;
        private readonly FarmsType farmType;
        private readonly int boostId;
        private readonly int buildingId;


        /// <summary>
        /// Private, so instances come only from Send.
        /// </summary>
        private BoostProduceServerAction(long playerId, FarmsType farmType, int boostId, int buildingId)
        {
            this.playerId = playerId;
            this.farmType = farmType;
            this.boostId = boostId;
            this.buildingId = buildingId;
        }


        protected override void PredictClient()
        {
            // tested by server directly
        }

        protected override IList<IRollbackServerAction> SetUpRollbackActions()
        {
            // The first argument is true when the boost targets the local player's own farm, so
            // either the own farm's or a visited farm's production is looked up.
            ProductionData runningProduction = ProductionService.GetProductionData(
                PlayerService.MyPlayerId == playerId, farmType, buildingId);

            if (runningProduction == null)
            {
                return base.SetUpRollbackActions(); // rollback impossible. Additional request will be sent in HandleError
            }

            // The boost id is read as a recipe balancing entry, and its cost list becomes the
            // resources that the cost rollback restores.
            recipeType boostData = BalancingDataService.GetBalancingData<recipeType>(boostId);
            var resourceCosts = ResourceChangeVOUtils.ConvertToResources(boostData.cost);

            // The cost rollback's callback ignores its message and always yields the same
            // converted costs.
            return new IRollbackServerAction[]
            {
                new ProductionBoostRollbackAction(runningProduction, boostData, playerId),
                new CostRollbackAction(resourceCosts, message =>ResourceChangeVOUtils.ConvertToItemParams(resourceCosts))
            };
        }

        protected override void RollbackPrediction()
        {
        }

        public override void HandleLostRequest()
        {
            // No request needed
        }


        public override IMessage CreateRequestMessage()
        {
            return new BoostProduceRequest { FarmId = (int)farmType, PlayerId = playerId, BoostId = boostId, BuildingId = buildingId };
        }

        protected override void HandleResponse(BoostProduceResponse message)
        {
            // The building id comes from the response, not from the stored field.
            ProductionData gameData = ProductionService.GetProductionData(
                    PlayerService.MyPlayerId == playerId, farmType, message.BuildingId);

            if (gameData == null || gameData.BoosterId != message.Production.BoosterId)
            { // no local data != no success while request lost. new data != old data.

                ProductionService.SetProductionData(
                    playerId == PlayerService.MyPlayerId,
                    ProductionBuilder.Build(playerId == PlayerService.MyPlayerId, message.Production)
                );
            }
        }

        /// <summary>
        /// Both production and inventory are requested again because a boost changes the production
        /// and the spent resources.
        /// </summary>
        protected override void HandleError(BoostProduceResponse message, StatusCode statusType)
        {
            // no data could be rollbacked. Get new one
            ProductionInfoServerAction.Send(playerId);
            InventoryInfoServerAction.Send(playerId);
        }

        public static void Send(long playerId, FarmsType farmId, int boostId, int buildingId)
        {
            NetworkService.Request(new BoostProduceServerAction(playerId, farmId, boostId, buildingId));
        }
    }
}
