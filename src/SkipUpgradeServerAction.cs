/*
 * Asks the server to complete a running upgrade at once in exchange for an amount of one inventory
 * item. The prediction finishes the upgrade and deducts the item, and a rollback refunds the item.
 * A reply corrects the charge to the item and amount the server reports. The error handling
 * depends on the status code, and a lost request re-fetches both the inventory and the farm.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

using Google.Protobuf;

using System;

namespace PELSALIA.AoK
{
    public class SkipUpgradeServerAction : AServerAction<SkipUpgradeRequest, SkipUpgradeResponse>
    {
        private readonly long playerId;
        private readonly FarmsType farmType;
        private readonly int buildingId;
        private readonly int itemId;
        /// <summary>
        /// itemId and amount are sent in the request and also used as the predicted deduction.
        /// </summary>
        private readonly int amount;

        public SkipUpgradeServerAction()
        { }
        private SkipUpgradeServerAction(long playerId, FarmsType farmType, int buildingId, int itemId, int amount, Action successCallback)
            : base(successCallback)
        {
            this.playerId = playerId;
            this.farmType = farmType;
            this.buildingId = buildingId;
            this.itemId = itemId;
            this.amount = amount;
        }

        public override int CommandId
        {
            get { return (int)ClientMessageType.SKIP_UPGRADE; }
        }

        public override IMessage CreateRequestMessage()
        {
            return new SkipUpgradeRequest
            {
                PlayerId = playerId,
                FarmId = (int)farmType,
                BuildingId = buildingId,
                ItemId = itemId,
                Amount = amount
            };
        }

        protected override void PredictClient()
        {
            BuildingService.FinishUpgrade(playerId == PlayerService.MyPlayerId, farmType, buildingId);
            PlayerInventoryService.DecreaseValue((ResourcesType)itemId, amount);
        }

        /// <summary>
        /// The rollback returns the deducted quantity of the predicted item.
        /// </summary>
        protected override void RollbackPrediction()
        {
            PlayerInventoryService.IncreaseValue((ResourcesType)itemId, amount);
        }

        protected override void HandleError(SkipUpgradeResponse message, StatusCode statusType)
        {
            // A NotEnoughResources status re-fetches player data. Any other error re-fetches the
            // farm.
            if (statusType == StatusCode.NotEnoughResources)
            {
                PlayerInfoServerAction.Send(playerId);
            }
            else
            {
                FarmInfoServerAction.Send(playerId, farmType);
            }
        }

        /// <summary>
        /// Reconciles the prediction with the server's charge. A different item undoes the whole
        /// predicted charge and applies the server's charge instead.
        /// </summary>
        protected override void HandleResponse(SkipUpgradeResponse message)
        {
            if (message.ItemId != itemId)
            {
                PlayerInventoryService.IncreaseValue((ResourcesType)itemId, amount);
                PlayerInventoryService.DecreaseValue((ResourcesType)message.ItemId, message.Amount);

                GGLog.LogWarning("Skip Upgrade Server Action has mismatch between server and predicted item! " + (ResourcesType)message.ItemId + " <--> " + (ResourcesType)itemId, LogMessageType.Network);
            }
            else if (message.Amount != amount)
            {
                // For example, predicting 5 when the server charged 8 gives -3, so 3 more are
                // deducted. Predicting 5 against 4 gives 1 back.
                var diffAmount = amount - message.Amount;
                if (diffAmount < 0)
                {
                    PlayerInventoryService.DecreaseValue((ResourcesType)itemId, -diffAmount);
                }
                if (diffAmount > 0)
                {
                    PlayerInventoryService.IncreaseValue((ResourcesType)itemId, diffAmount);
                }

                if (diffAmount != 0)
                {
                    GGLog.LogWarning("Skip Upgrade Server Action has mismatch between server and predicted value! [" + (ResourcesType)itemId + "] " + message.Amount + " <--> " + amount, LogMessageType.Network);
                }
            }
        }

        /// <summary>
        /// Both inventory and farm are requested again because the outcome of the request is
        /// unknown.
        /// </summary>
        public override void HandleLostRequest()
        {
            InventoryInfoServerAction.Send(playerId);

            FarmInfoServerAction.Send(playerId, farmType);
        }

        /// <summary>
        /// Builds the action through the private constructor and queues it as a network request.
        /// </summary>
        public static void Send(long playerId, FarmsType farmType, int buildingId, int itemId, int amount, Action successCallback = null)
        {
            NetworkService.Request(new SkipUpgradeServerAction(playerId, farmType, buildingId, itemId, amount, successCallback), false);
        }
    }
}
