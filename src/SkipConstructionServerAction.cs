/*
 * Asks the server to finish a building's construction at once in exchange for an amount of one
 * inventory item. The prediction marks the construction as skipped and deducts the item. A
 * rollback gives the item back. A reply corrects the inventory to the item and amount the server
 * actually charged. An error re-fetches the farm, and a lost request re-fetches both the farm and
 * the inventory.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

using Google.Protobuf;

using System;

namespace PELSALIA.AoK
{
    public class SkipConstructionServerAction : AServerAction<SkipConstructRequest, SkipConstructResponse>
    {
        private readonly long playerId;
        private readonly FarmsType farmType;
        private readonly int buildingId;
        /// <summary>
        /// itemId is cast to ResourcesType wherever the inventory is changed. amount is the
        /// quantity deducted in the prediction.
        /// </summary>
        private readonly int itemId;
        private readonly int amount;

        public SkipConstructionServerAction()
        { }
        private SkipConstructionServerAction(long playerId, FarmsType farmType, int buildingId, int itemId, int amount, Action successCallback)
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
            get { return (int)ClientMessageType.SKIP_CONSTRUCTION; }
        }

        public override IMessage CreateRequestMessage()
        {
            return new SkipConstructRequest
            {
                PlayerId = playerId,
                BuildingId = buildingId,
                FarmId = (int)farmType,
                ItemId = itemId,
                Amount = amount
            };
        }

        protected override void PredictClient()
        {
            BuildingService.SkipConstruction(playerId == PlayerService.MyPlayerId, farmType, buildingId);
            PlayerInventoryService.DecreaseValue((ResourcesType)itemId, amount);
        }

        /// <summary>
        /// The rollback restores only the deducted item amount.
        /// </summary>
        protected override void RollbackPrediction()
        {
            PlayerInventoryService.IncreaseValue((ResourcesType)itemId, amount);
        }

        protected override void HandleError(SkipConstructResponse message, StatusCode statusType)
        {
            FarmInfoServerAction.Send(playerId, farmType);
        }

        /// <summary>
        /// The server's charge wins over the prediction. When the items differ, the predicted item
        /// is refunded in full and the server's item and amount are charged instead.
        /// </summary>
        protected override void HandleResponse(SkipConstructResponse message)
        {
            if (message.ItemId != itemId)
            {
                PlayerInventoryService.IncreaseValue((ResourcesType)itemId, amount);
                PlayerInventoryService.DecreaseValue((ResourcesType)message.ItemId, message.Amount);

                GGLog.LogWarning("Skip Construction Server Action has mismatch between server and predicted item! " + (ResourcesType)message.ItemId + " <--> " + (ResourcesType)itemId, LogMessageType.Network);
            }
            else if (message.Amount != amount)
            {
                // The difference is positive when too much was deducted. For example, predicting
                // 10 when the server charged 7 gives 3 back, and predicting 10 against 12 takes 2
                // more.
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
                    GGLog.LogWarning("Skip Construction Server Action has mismatch between server and predicted value! [" + (ResourcesType)itemId + "] " + message.Amount + " <--> " + amount, LogMessageType.Network);
                }
            }
        }

        /// <summary>
        /// After a lost request, the building and inventory state are both unknown, so both are
        /// requested again.
        /// </summary>
        public override void HandleLostRequest()
        {
            FarmInfoServerAction.Send(playerId, farmType);

            InventoryInfoServerAction.Send(playerId);
        }

        /// <summary>
        /// Sends a new action carrying the item and amount already chosen by the caller. The
        /// prediction deducts exactly that amount.
        /// </summary>
        public static void Send(long playerId, FarmsType farmType, int buildingId, int itemId, int amount, Action successCallback = null)
        {
            NetworkService.Request(new SkipConstructionServerAction(playerId, farmType, buildingId, itemId, amount, successCallback), false);
        }
    }
}
