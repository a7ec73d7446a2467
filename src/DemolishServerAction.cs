/*
 * Sends a demolish request for one building and applies the expected result locally before the
 * server answers. PredictClient removes the building, grants the stage's refunds and reverses its
 * worker and happiness effects, recording what it did in the predicted fields. RollbackPrediction
 * undoes those recorded changes, and HandleResponse compares the recorded refunds with the
 * server's and swaps them out if they differ. On an error it requests fresh farm data; on a lost
 * request it requests both player and farm data.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class DemolishServerAction : AServerAction<DemolishRequest, DemolishResponse>
    {
        private readonly long playerId;

        private readonly FarmsType farmType;

        private readonly int buildingId;

        /// <summary>
        /// Both arrays start empty, so rollback and response handling loop zero times when
        /// prediction returned early. They are index-aligned: entry i pairs a resource type with
        /// its amount.
        /// </summary>
        private ResourcesType[] predictedRefundResources = new ResourcesType[0];

        private int[] predictedRefundAmounts = new int[0];

        private int predictedWorkers;

        private int predictedHappiness;

        public DemolishServerAction()
        {
        }

        /// <summary>
        /// Only Send uses this constructor; the public parameterless one leaves every field at its
        /// default.
        /// </summary>
        private DemolishServerAction(long playerId, FarmsType farmType, int buildingId)
        {
            this.playerId = playerId;
            this.farmType = farmType;
            this.buildingId = buildingId;
        }

        public override int CommandId => 110;

        public override IMessage CreateRequestMessage() => new DemolishRequest
        {
            PlayerId = playerId,
            FarmId = (int) farmType,
            BuildingId = buildingId
        };

        /// <summary>
        /// If the building is not found, nothing is predicted and the arrays stay empty.
        /// </summary>
        protected override void PredictClient()
        {
            var building = BuildingGroundModel.GetBuilding(playerId == PlayerService.MyPlayerId, farmType, buildingId);
            if (building == null)
            {
                return;
            }

            // This is fetched before the building is removed. Any construction progress is then
            // set to zero while its total time is kept.
            var constructionData =
                BuildingGroundModel.GetConstructionData(playerId == PlayerService.MyPlayerId, farmType, buildingId);

            BuildingGroundModel.RemoveBuilding(playerId == PlayerService.MyPlayerId, farmType, building);
            if (constructionData != null)
            {
                constructionData.RemainingTime =
                    new ProgressTime(0, constructionData.RemainingTime.TotalTime);
            }

            // Refunds, workers and happiness all come from the balancing stage that matches the
            // building's XmlId and current Level.
            var buildingType = BalancingDataService.GetBalancingData<buildingType>(building.XmlId);
            var stageType = buildingType.GetStageType(building.Level);
            var demolishRefundTypes = stageType.demolishRefund;

            var refundLength = demolishRefundTypes.Length;
            predictedRefundAmounts = new int[refundLength];
            predictedRefundResources = new ResourcesType[refundLength];
            for (int i = 0; i < refundLength; i++)
            {
                var demolishRefundType = demolishRefundTypes[i];
                predictedRefundResources[i] = (ResourcesType) demolishRefundType.resourceId;
                predictedRefundAmounts[i] = demolishRefundType.amount;

                // Each refund is added to the inventory at once and shown as a pellet over the
                // building.
                PlayerInventoryService.IncreaseValue(predictedRefundResources[i], predictedRefundAmounts[i]);
                RewardPelletsService.DropPellet(predictedRefundResources[i].GetSpriteName(), predictedRefundAmounts[i],
                    building);
            }

            // Demolishing reverses the stage's worker effect: a stage that gives 3 workers yields -3,
            // so AddWorkers(-3) takes them away; one that uses 3 (-3) yields 3, so UseWorkers(-3)
            // frees them.
            predictedWorkers = -stageType.workers;
            if (predictedWorkers != 0)
            {
                if (predictedWorkers > 0)
                {
                    FarmService.UseWorkers(true, farmType, -predictedWorkers);
                }
                else
                {
                    FarmService.AddWorkers(true, farmType, predictedWorkers);
                }

                RewardPelletsService.DropPellet("WorkersIcn", predictedWorkers, building);
            }

            // Happiness is negated like workers: a stage with happiness 2 gives -2, which is shown
            // with the negative icon and applied to the farm named by FarmService.CurrentFarmType.
            predictedHappiness = -stageType.happiness;
            if (predictedHappiness != 0)
            {
                RewardPelletsService.DropPellet(predictedHappiness > 0 ? "HappinessPositiveIcn" : "HappinessNegativeIcn",
                    predictedHappiness, building);
                FarmService.UpdateHappiness(true, FarmService.CurrentFarmType, predictedHappiness);
            }
        }

        /// <summary>
        /// Applies the opposite of each recorded change. Refunds are taken back out of the
        /// inventory, predictedWorkers of -3 calls AddWorkers(3) and of 3 calls UseWorkers(3), and
        /// happiness gets the negated value. Pellets here are dropped without a building.
        /// </summary>
        protected override void RollbackPrediction()
        {
            for (int i = 0, n = predictedRefundAmounts.Length; i < n; i++)
            {
                PlayerInventoryService.DecreaseValue(predictedRefundResources[i], predictedRefundAmounts[i]);
            }
            
            if (predictedWorkers != 0)
            {
                if (predictedWorkers > 0)
                {
                    FarmService.UseWorkers(true, farmType, predictedWorkers);
                }
                else
                {
                    FarmService.AddWorkers(true, farmType, -predictedWorkers);
                }
                RewardPelletsService.DropPellet("WorkersIcn", -predictedWorkers);
            }
            if (predictedHappiness != 0)
            {
                RewardPelletsService.DropPellet(-predictedHappiness > 0 ? "HappinessPositiveIcn" : "HappinessNegativeIcn", -predictedHappiness);
                FarmService.UpdateHappiness(true, FarmService.CurrentFarmType, -predictedHappiness);
            }
        }

        protected override void HandleError(DemolishResponse message, StatusCode statusType)
        {
            FarmInfoServerAction.Send(playerId, farmType);
        }

        protected override void HandleResponse(DemolishResponse message)
        {
            // Every buff the server lists is removed.
            if (message.Buff.Count > 0)
            {
                foreach (var buffParam in message.Buff)
                {
                    BuffService.RemoveBuff(buffParam.Id, true);
                }
            }
            var refundCount = message.Refund.Count;
            // If the refund count differs from the prediction, the predicted refunds are taken
            // back and the server's refunds are applied instead.
            if (refundCount != predictedRefundAmounts.Length || refundCount != predictedRefundResources.Length)
            {
                ResetPrediction();
                SetServerData(message);
                return;
            }

            if (refundCount > 0)
            {
                for (int i = 0; i < refundCount; i++)
                {
                    // Order is not compared: predicted (type 1, 5) and (type 2, 3) match server
                    // (type 2, 3) and (type 1, 5). A server entry of (type 1, 4) in place of (type
                    // 1, 5) is a mismatch, so the prediction is reverted once, the server values
                    // are applied, and the loop stops so they are not applied twice.
                    if (HasMismatch(message.Refund[i]))
                    {
                        ResetPrediction();
                        SetServerData(message);
                        break;
                    }
                }
            }
            else
            {
                // Only reached when both counts are zero, so ResetPrediction has nothing to
                // revert.
                ResetPrediction();
            }
        }

        /// <summary>
        /// Returns true when no predicted pair has both the same type id and the same amount as
        /// refund.
        /// </summary>
        private bool HasMismatch(ItemParam refund)
        {
            var refundCount = predictedRefundAmounts.Length;
            for (int i = 0; i < refundCount; i++)
            {
                if (refund.TypeId == (int) predictedRefundResources[i] && refund.Amount == predictedRefundAmounts[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reverts only the inventory part of the prediction; workers, happiness and the removed
        /// building stay as predicted.
        /// </summary>
        private void ResetPrediction()
        {
            var refundCount = predictedRefundAmounts.Length;
            for (int i = 0; i < refundCount; i++)
            {
                PlayerInventoryService.DecreaseValue(predictedRefundResources[i], predictedRefundAmounts[i]);
            }
        }

        private static void SetServerData(DemolishResponse response)
        {
            var refundCount = response.Refund.Count;
            for (int i = 0; i < refundCount; i++)
            {
                var refund = response.Refund[i];
                PlayerInventoryService.IncreaseValue((ResourcesType) refund.TypeId, refund.Amount);
            }
        }

        public override void HandleLostRequest()
        {
            PlayerInfoServerAction.Send(playerId);
            FarmInfoServerAction.Send(playerId, farmType);
        }

        public static void Send(long playerId, FarmsType farmType, int buildingId)
        {
            NetworkService.Request(new DemolishServerAction(playerId, farmType, buildingId));
        }
    }
}
