/*
 * Asks the server to collect an orc hunt reward with an empty request and predicts nothing
 * locally, so coins change only once the response arrives.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class CollectOrcHuntServerAction : AServerAction<CollectOrcHuntRequest, CollectOrcHuntResponse>
    {
        private CollectOrcHuntServerAction(Action successCallback, Action<StatusCode> failCallback) : base(successCallback, failCallback)
        {
        }

        public override int CommandId => 215;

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
            return new CollectOrcHuntRequest();
        }

        protected override void HandleResponse(CollectOrcHuntResponse message)
        {
            // Adds the server's gold reward by reading the coin balance and writing the sum back;
            // for example, 500 coins plus a reward of 60 sets 560.
            var amount = message.GoldReward;
            var newValue = PlayerInventoryService.GetValue(ResourcesType.Coins) + amount;
            
            PlayerInventoryService.SetValue(ResourcesType.Coins, newValue);
        }
        
        /// <summary>
        /// Errors leave coins untouched since nothing was predicted.
        /// </summary>
        protected override void HandleError(CollectOrcHuntResponse message, StatusCode statusType)
        {
         
        }
        
        public static void Send(Action successCallback = null, Action<StatusCode> failCallback = null)
        {
            NetworkService.Request(new CollectOrcHuntServerAction(successCallback, failCallback), false);
        }
    }
}
