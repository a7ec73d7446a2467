/*
 * Buys a quantity of one item for the cost listed in its balancing data, predicting the result on
 * the client and then reconciling it with the cost the server reports. PredictClient credits the
 * item, drops a reward pellet and debits amount times the buy value, keeping that resource and
 * amount in fields. RollbackPrediction undoes the prediction from those fields, and HandleResponse
 * uses them to correct the inventory to the server's first cost entry. Errors and lost requests
 * ask for the player's inventory again.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Purchases an item, by spending resources. The user decides how much of that item wants to buy,
    /// but has to have the materials available to purchase.
    /// </summary> 
    public class BuyProductsServerAction : AServerAction<BuyProductsRequest, BuyProductsResponse>
    {
        private readonly long playerId;
        private readonly int itemId;
        private readonly int amount;

        /// <summary>
        /// Set by PredictClient and read by RollbackPrediction and HandleResponse; until
        /// PredictClient runs they hold default values.
        /// </summary>
        private ResourcesType predictedCostResource;
        private int predictedCostAmount;
        
        /// <summary>
        /// Parameterless default - Used for stopping server actions, to avoid getting flagged.
        /// </summary>
        public BuyProductsServerAction(){}

        private BuyProductsServerAction(long playerId, int itemId, int amount)
        {
            this.playerId = playerId;
            this.itemId = itemId;
            this.amount = amount;
        }

        public override int CommandId => 255;

        public override IMessage CreateRequestMessage()
        {
            return new BuyProductsRequest()
            {
                PlayerId = this.playerId,
                ItemId = this.itemId,
                Amount = this.amount
            };
        }

        protected override void PredictClient()
        {
            PlayerInventoryService.IncreaseValue((ResourcesType)itemId, amount);
            RewardPelletsService.DropPellet(((ResourcesType)itemId).GetSpriteName(), amount, nameof(FarmManagementDialog));
            resourceType resourceData = BalancingDataService.GetBalancingData<resourceType>(itemId);
            predictedCostResource = (ResourcesType)resourceData.buyValue.resourceId;
            // For example, buying 5 of an item whose buy value is 20 of some resource debits 100
            // of that resource.
            predictedCostAmount = amount * resourceData.buyValue.amount;
            PlayerInventoryService.DecreaseValue(predictedCostResource, predictedCostAmount);
        }

        protected override void RollbackPrediction()
        {
            PlayerInventoryService.DecreaseValue((ResourcesType)itemId, amount);
            PlayerInventoryService.IncreaseValue(predictedCostResource, predictedCostAmount);
        }

        protected override void HandleError(BuyProductsResponse message, StatusCode statusType)
        {
            InventoryInfoServerAction.Send(playerId);
        }

        protected override void HandleResponse(BuyProductsResponse message)
        {
            // Only the first cost entry is reconciled; further entries are logged but not applied
            // to the inventory.
            if (message.Cost.Count > 1)
            {
                GGLog.LogWarning("Buy Products Server Action has more than 1 cost. The implementation is not made for this, please check!", LogMessageType.Network);
            }
            
            // If the server charged a different resource, the predicted debit is refunded in full
            // and the server's cost is debited instead.
            if (message.Cost[0].TypeId != (int)predictedCostResource)
            {
                PlayerInventoryService.IncreaseValue(predictedCostResource, predictedCostAmount);
                PlayerInventoryService.DecreaseValue((ResourcesType)message.Cost[0].TypeId, message.Cost[0].Amount);
                GGLog.LogWarning($"Buy Products Server Action has mismatch between server and predicted item! {(ResourcesType)message.Cost[0].TypeId} <--> {predictedCostResource}", LogMessageType.Network);
            }
            else if (message.Cost[0].Amount != predictedCostAmount)
            {
                // A positive difference means the prediction overcharged: predicted 60 against a
                // server cost of 50 gives 10, which is refunded; predicted 50 against 60 gives
                // -10, and 10 more is debited.
                long difference = predictedCostAmount - message.Cost[0].Amount;
                if (difference < 0)
                {
                    PlayerInventoryService.DecreaseValue(predictedCostResource, -difference);
                }

                if (difference > 0)
                {
                    PlayerInventoryService.IncreaseValue(predictedCostResource, difference);
                }

                if(difference != 0)
                    GGLog.LogWarning($"Buy Products Server Action has mismatch between server and predicted value! [{predictedCostResource}] {message.Cost[0].Amount} <--> {predictedCostAmount}", LogMessageType.Network);
            }
        }

        public override void HandleLostRequest()
        {
            InventoryInfoServerAction.Send(playerId);
        }

        /// <summary>
        /// Sends a request of type <see cref="BuyProductsRequest"/> to the server,
        /// with a <see cref="BuyProductsResponse"/> being received in the <see cref="BuyProductsServerAction"/>.
        /// </summary>
        public static void Send(long playerId, int itemId, int amount)
        {
            NetworkService.Request(new BuyProductsServerAction(playerId, itemId, amount));
        }
    }
}
