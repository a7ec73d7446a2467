/*
 * Exchanges free treat points for premium treats on the server. Prediction drops reward pellets
 * for the amount at once, and rollback drops pellets with the negated amount. The reply then sets
 * the dog outskirt stage, the treat counter and the product's inventory value to the absolute
 * values the server sends. Errors and lost requests change nothing on the client.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    using Protobuf = PELSALIA.AoK.Generated.Protobuf;
    using Balancing = PELSALIA.AoK.Generated.Balancing;

    public class ExchangeFreeTreatServerAction : AServerAction<ExchangeFreeTreatPointsRequest, ExchangeFreeTreatPointsResponse>
    {
        private readonly int treatAmount;

        private ExchangeFreeTreatServerAction(int treatAmount, Action successCallback, Action<Protobuf.StatusCode> failureCallback) : base(successCallback, failureCallback)
        {
            this.treatAmount = treatAmount;
        }

        public override int CommandId => 359;

        public override IMessage CreateRequestMessage()
        {
            // The player id is read when the message is built, not when the action is created.
            return new ExchangeFreeTreatPointsRequest
            {
                PlayerId = PlayerService.MyPlayerId,
                Amount = treatAmount
            };
        }

        protected override void PredictClient()
        {
            RewardPelletsService.DropPellet(ResourcesTypeSpriteExtensions.GetSpriteName(Balancing.ResourcesType.TicketsPremium), treatAmount, "DoghouseMenuDialog");
        }

        protected override void RollbackPrediction()
        {
            // Passes the negated amount to the same pellet call to undo the predicted drop.
            RewardPelletsService.DropPellet(ResourcesTypeSpriteExtensions.GetSpriteName(Balancing.ResourcesType.TicketsPremium), -treatAmount, "DoghouseMenuDialog");
        }

        protected override void HandleError(ExchangeFreeTreatPointsResponse message, Protobuf.StatusCode statusType)
        {
        }

        protected override void HandleResponse(ExchangeFreeTreatPointsResponse message)
        {
            // The outskirt is set from the dog outskirt's type and stage in the reply.
            OutskirtsModel.SetOutskirt(true, (Balancing.OutskirtsType)message.DogOutSkirt.TypeId , message.DogOutSkirt.Stage);

            // Sets the counter to the server's total instead of adding a delta, so earlier local
            // changes are replaced.
            DogService.SetDogTreatCounter(message.DogOutSkirt.Amount);

            // Overwrites the product's inventory value with the server amount instead of adding
            // treatAmount.
            PlayerInventoryService.SetValue( (Balancing.ResourcesType)(message.Product.TypeId), message.Product.Amount);
        }

        public override void HandleLostRequest()
        {

        }

        public new static void Send(int treatAmount, Action successCallback = null, Action<Protobuf.StatusCode> failureCallback = null)
        {
            NetworkService.Request(new ExchangeFreeTreatServerAction(treatAmount, successCallback, failureCallback));
        }
    }
}
