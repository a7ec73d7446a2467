/*
 * Starts upgrading a building, paid either with resources or with the premium cost, depending on
 * isPremium. Before predicting, it builds rollback actions for the buffed next-stage cost and the
 * worker change. The prediction then starts the upgrade locally with a buffed construction
 * duration. A rollback cancels the upgrade process. The reply overwrites the remaining time with
 * the server's value, and an error or a lost request re-fetches the affected data.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

using Google.Protobuf;

using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class StartUpgradeServerAction : 
        AServerAction<StartUpgradeResourceRequest, StartUpgradeResourceResponse>
    {
        private readonly long playerId;
        private readonly FarmsType farmType;
        private readonly int buildingId;
        /// <summary>
        /// Selects the command id, the request type and the cost list (premium or standard) used by
        /// the other members.
        /// </summary>
        private readonly bool isPremium;

        public StartUpgradeServerAction()
        { }

        /// <summary>
        /// Unlike the other actions shown here, this constructor takes no success callback.
        /// </summary>
        private StartUpgradeServerAction(long playerId, FarmsType farmType, int buildingId, bool isPremium)
        {
            this.playerId = playerId;
            this.farmType = farmType;
            this.buildingId = buildingId;
            this.isPremium = isPremium;
        }

        public override int CommandId
        {
            get { return isPremium ? (int)ClientMessageType.START_UPGRADE_GOLD : (int)ClientMessageType.START_UPGRADE; }
        }

        public override IMessage CreateRequestMessage()
        {
            if (isPremium)
            {
                return new StartUpgradeGoldRequest
                {
                    PlayerId = playerId,
                    FarmId = (int)farmType,
                    BuildingId = buildingId
                };
            }
            else
            {
                return new StartUpgradeResourceRequest
                {
                    PlayerId = playerId,
                    FarmId = (int)farmType,
                    BuildingId = buildingId
                };
            }
        }

        /// <summary>
        /// Reads the stages from the building's current level and the next one. The result pairs a
        /// cost rollback with a worker rollback.
        /// </summary>
        protected override IList<IRollbackServerAction> SetUpRollbackActions()
        {
            BuildingData building = BuildingService.GetBuilding(
                playerId == PlayerService.MyPlayerId,
                farmType,
                buildingId);

            var buildingBalancingData = BalancingDataService.GetBalancingData<buildingType>(building.XmlId);
            var currentStage = buildingBalancingData.GetStageType(building.Level);
            var nextStage = buildingBalancingData.GetStageType(building.Level + 1);

            // The difference is negated when it is passed on. For example, a next stage with 2
            // more workers than the current one gives -2.
            var workerDifference = nextStage.workers - currentStage.workers;

            // Each cost is buffed separately, at the building hierarchy level for this farm.
            var costTypes = isPremium ? nextStage.premium.cost : nextStage.standard.cost;
            var buffedCostTypes = new List<costType>(costTypes.Length);

            foreach(var cost in costTypes)
            {
                buffedCostTypes.Add(
                    BuffService.GenerateBuffedCostType(
                        BuffContextType.Construction,
                        BuffHierarchyType.Building,
                        farmType,
                        BuffTargetType.Cost,
                        cost
                        )
                    );
            }

            var costResourceVOs = ResourceChangeVOUtils.ConvertToResources(buffedCostTypes.ToArray());

            return new IRollbackServerAction[]
            {
                new CostRollbackAction(costResourceVOs, (message) =>
                    {
                        // The cost is read from the reply only when the reply is a
                        // StartUpgradeResourceResponse. For any other message, this yields null.
                        var responseMessage = message as StartUpgradeResourceResponse;
                        return responseMessage == null ? null : responseMessage.Cost;
                    }
                ),
                new UseWorkerRollbackAction(-workerDifference, playerId, farmType, UseWorkerRollbackAction.ApplyPredictionMethod.ApplyOnlyWhenConsumingWorkers)
            };
        }

        protected override void PredictClient()
        {
            BuildingData building = BuildingService.GetBuilding(
                playerId == PlayerService.MyPlayerId,
                farmType,
                buildingId);
            
            buildingType buildingBalancingData = BalancingDataService.GetBalancingData<buildingType>(building.XmlId);
            stageType nextStage = buildingBalancingData.GetStageType(building.Level + 1);

            GameBuff buildingTimeBuff = BuffService.GetGameBuff(
                BuffContextType.Construction,
                BuffHierarchyType.BuildingGroup,
                FarmService.CurrentFarmType,
                buildingBalancingData,
                BuffTargetType.Time,
                0);

            // The construction-time buff is applied to the next stage's construction time.
            int remainingDuration = buildingTimeBuff.ApplyTo(nextStage.constructionTime);

            // The buff is returned to its pool once its value has been read, so it must not be
            // used after this line.
            buildingTimeBuff.ReturnToPool();

            // The buffed duration is passed as both arguments of the new ProgressTime.
            BuildingService.StartUpgradeConfirm(
                playerId == PlayerService.MyPlayerId,
                farmType,
                buildingId,
                new ProgressTime(remainingDuration, remainingDuration));
        }

        protected override void RollbackPrediction()
        {
           // Undoes the locally started upgrade. Costs and workers are left to the rollback
           // actions from SetUpRollbackActions.
           BuildingService.CancelUpgradeProcess(
                playerId == PlayerService.MyPlayerId,
                farmType,
                buildingId);
        }

        protected override void HandleError(StartUpgradeResourceResponse message, StatusCode statusType)
        {
            // Missing resources re-fetch the inventory. An invalid level re-fetches player and
            // farm data. Any other error re-fetches only the farm.
            if (statusType == StatusCode.NotEnoughResources)
            {
                InventoryInfoServerAction.Send(playerId);
            }
            else if (statusType == StatusCode.InvalidLevel)
            {
                PlayerInfoServerAction.Send(playerId);
                FarmInfoServerAction.Send(playerId, farmType);
            }
            else
            {
                FarmInfoServerAction.Send(playerId, farmType);
            }
        }

        protected override void HandleResponse(StartUpgradeResourceResponse message)
        {
            // The construction entry is located with the farm and building ids from the reply, and
            // its remaining time is replaced with the server's value, overriding the predicted
            // duration.
            ConstructionData constructionData = BuildingService.GetConstructionData(
                playerId == PlayerService.MyPlayerId,
                (FarmsType)message.FarmId,
                message.BuildingId);

            constructionData.RemainingTime.UpdateRemainingTime(message.RemainingTime); 
        }

        public override void HandleLostRequest()
        {
            InventoryInfoServerAction.Send(playerId);

            FarmInfoServerAction.Send(playerId, farmType);
        }

        /// <summary>
        /// Creates the action through the private constructor and queues it. No success callback
        /// can be passed.
        /// </summary>
        public static void Send(long playerId, FarmsType farmId, int buildingId, bool isPremium)
        {
            NetworkService.Request(new StartUpgradeServerAction(playerId, farmId, buildingId, isPremium), false);
        }
    }
}
