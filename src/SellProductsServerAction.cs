/*
 * Sells a quantity of one item for the earnings listed in its balancing data, predicting the
 * result on the client and then reconciling it with what the server reports. PredictClient removes
 * the items, credits amount times the sell value, drops a reward pellet on the given screen and
 * plays a sound, keeping the earned resource and amount in fields. RollbackPrediction reverses the
 * prediction from those fields, and HandleResponse corrects the inventory to the server's first
 * earnings entry. Errors and lost requests ask for the player's inventory again, and the optional
 * callbacks go to the base action.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Sells a number of items, in exchange for sell points. These points later can be used in a harvest. 
    /// </summary>
    public class SellProductsServerAction : AServerAction<SellProductsRequest, SellProductsResponse>
    {
        private readonly long playerId;
        private readonly int itemId;
        private readonly int amount;
        
        /// <summary>
        /// Filled by PredictClient; until then they hold default values, which RollbackPrediction
        /// and HandleResponse would use as they are.
        /// </summary>
        private ResourcesType predictedEarningResource;
        private int predictedEarningAmount;
        
        /// <summary>
        /// Passed to the reward pellet drop to say which screen shows it; it may be null, since
        /// Send defaults it to null.
        /// </summary>
        private readonly string screenIdentifier;
        
        /// <summary>
        /// Parameterless default - Used for stopping server actions, to avoid getting flagged.
        /// </summary>
         public SellProductsServerAction(){}

         /// <summary>
         /// The success and failure callbacks are handed to the base class; this class does not
         /// invoke them itself.
         /// </summary>
         private SellProductsServerAction(long playerId, int itemId, int amount, string screenIdentifier, Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            this.itemId = itemId;
            this.amount = amount;
            this.screenIdentifier = screenIdentifier;
        }

        public override int CommandId => 254;

        public override IMessage CreateRequestMessage()
        {
            return new SellProductsRequest()
            {
                PlayerId = playerId,
                Amount = amount,
                ItemId = itemId
            };
        }

        /// <summary>
        /// Predicting item changes on the client, right before request action
        /// </summary>
        protected override void PredictClient()
        {
            PlayerInventoryService.DecreaseValue((ResourcesType)itemId, amount);
            resourceType resourceData = BalancingDataService.GetBalancingData<resourceType>(itemId);
            predictedEarningResource = (ResourcesType)resourceData.sellValue.resourceId;
            // For example, selling 4 of an item with a sell value of 15 credits 60 of the sell
            // resource.
            predictedEarningAmount = amount * resourceData.sellValue.amount;
            PlayerInventoryService.IncreaseValue(predictedEarningResource, predictedEarningAmount);
            RewardPelletsService.DropPellet(predictedEarningResource.GetSpriteName(), predictedEarningAmount, screenIdentifier);
            AudioService.PlayInteractionSound(InteractionSoundType.SellingItems);
        }

        protected override void RollbackPrediction()
        {
            PlayerInventoryService.IncreaseValue((ResourcesType)itemId, amount);
            PlayerInventoryService.DecreaseValue(predictedEarningResource, predictedEarningAmount);
        }

        protected override void HandleError(SellProductsResponse message, StatusCode statusType)
        {
            InventoryInfoServerAction.Send(playerId);
        }

        protected override void HandleResponse(SellProductsResponse message)
        {
            // Only the first earnings entry is reconciled; further entries are logged but not
            // credited.
            if (message.Earnings.Count > 1)
            {
                GGLog.LogWarning("Sell Products Server Action has more than 1 earning. The implementation is not made for this, please check!", LogMessageType.Network);
            }

            // If the server paid in a different resource, the predicted credit is removed in full
            // and the server's earnings are credited instead.
            if (message.Earnings[0].TypeId != (int)predictedEarningResource)
            {
                PlayerInventoryService.DecreaseValue(predictedEarningResource, predictedEarningAmount);
                PlayerInventoryService.IncreaseValue((ResourcesType)message.Earnings[0].TypeId, message.Earnings[0].Amount);
                GGLog.LogWarning($"Sell Products Server Action has mismatch between server and predicted item! {(ResourcesType)message.Earnings[0].TypeId} <--> {predictedEarningResource}", LogMessageType.Network);
            }
            else if (message.Earnings[0].Amount != predictedEarningAmount)
            {
                // A positive difference means the prediction overpaid: predicted 60 against server
                // earnings of 45 gives 15, which is taken back; predicted 45 against 60 gives -15,
                // and 15 more is credited.
                long difference = predictedEarningAmount - message.Earnings[0].Amount;
                if (difference < 0)
                {
                    PlayerInventoryService.IncreaseValue(predictedEarningResource, -difference);
                }

                if (difference > 0)
                {
                    PlayerInventoryService.DecreaseValue(predictedEarningResource, difference);
                }
                
                if(difference != 0)
                    GGLog.LogWarning($"Sell Products Server Action has mismatch between server and predicted value! [{predictedEarningResource}] {message.Earnings[0].Amount} <--> {predictedEarningAmount}", LogMessageType.Network);
            }
        }

        public override void HandleLostRequest()
        {
            InventoryInfoServerAction.Send(playerId);
        }

        /// <summary>
        /// Sends a request of type <see cref="SellProductsRequest"/> to the server,
        /// with a <see cref="SellProductsResponse"/> being received in the <see cref="SellProductsServerAction"/>.
        /// </summary>
        public static void Send(long playerId, int itemId, int amount, string screenIdentifier = null, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new SellProductsServerAction(playerId, itemId, amount, screenIdentifier, successCallback, failureCallback));
        }
    }
}
