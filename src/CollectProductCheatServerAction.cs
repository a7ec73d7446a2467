/*
 * Asks the server to grant an amount of one item to the current player and shows the result. The
 * player id is read from PlayerService.MyPlayerId when the action is built, and
 * CreateRequestMessage sends it with the item id and amount. HandleResponse stores the server's
 * returned amount as the new local total and drops a reward pellet for the gain. The prediction,
 * rollback, lost-request and error hooks do nothing.
 */
using System;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class CollectProductCheatServerAction : AServerAction<CollectProductsCheatRequest, CollectProductsCheatResponse>
    {
        private readonly long playerId;
        private readonly int  itemId;
        private readonly long amount;

        /// <summary>
        /// Reached only through Send, which passes no success callback.
        /// </summary>
        private CollectProductCheatServerAction(int itemId, long amount)
        {
            this.playerId = PlayerService.MyPlayerId;
            this.itemId   = itemId;
            this.amount   = amount;
        }

        public CollectProductCheatServerAction(int itemId, long amount, Action successCallback)
            : base(successCallback)
        {
            this.playerId = PlayerService.MyPlayerId;
            this.itemId   = itemId;
            this.amount   = amount;
        }

        public override int CommandId
        {
            get { return (int)MessageTypeV2.CheatCollectProductRequest; }
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        public override void HandleLostRequest()
        {
        }

        public override IMessage CreateRequestMessage()
        {
            CollectProductsCheatRequest request = new CollectProductsCheatRequest { PlayerId = playerId, ItemId = itemId, Amount = amount };
            return request;
        }

        protected override void HandleResponse(CollectProductsCheatResponse message)
        {
            // Read before SetValue so the pellet can show the change: a previous 12 and a response
            // amount of 20 drop a pellet of 8.
            long previousResourceAmount = PlayerInventoryService.GetValue((ResourcesType)message.ItemId);
            PlayerInventoryService.SetValue((ResourcesType)message.ItemId, message.Amount);

            RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId(message.ItemId), message.Amount - previousResourceAmount, string.Empty, true, true);
        }

        protected override void HandleError(CollectProductsCheatResponse message, StatusCode statusType)
        {
        }

        /// <summary>
        /// The int amount widens to the long field of the request.
        /// </summary>
        public static void Send(int itemId, int amount)
        {
            NetworkService.Request(new CollectProductCheatServerAction(itemId, amount), false);
        }
    }
}
