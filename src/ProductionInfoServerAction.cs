/*
 * Requests a player's full list of productions and replaces the client's stored list with it.
 * Nothing is predicted, so the rollback, error and lost-request handlers do nothing, and the
 * request is flagged to be retried after a reconnect.
 */
using System;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    ///  Server action to get all available productions from server(initial running productions).<br/>
    ///  <br/>
    ///  1. Updates ProductionModel with the production list from the server.
    /// </summary>
    public class ProductionInfoServerAction : AServerAction<ProductionInfoRequest, ProductionInfoResponse>
    {
        private readonly long playerId;

        public ProductionInfoServerAction()
        {
        }

        private ProductionInfoServerAction(long playerId, Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            // CollectProductsServerAction sends this action to reload state after a failure, so
            // the retry flag keeps that reload from being dropped across a reconnect.
            RetryOnReconnect = true;
        }

        public override int CommandId => 53;

        public override IMessage CreateRequestMessage()
        {
            return new ProductionInfoRequest
            {
                PlayerId = playerId
            };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(ProductionInfoResponse message, StatusCode statusType)
        {
        }

        protected override void HandleResponse(ProductionInfoResponse message)
        {
            // The array has the same length as the message. Entries with RecipeId 0 or below stay
            // null, and Build also returns null for unknown recipes. The list overload of
            // SetProductionData skips those null slots.
            var productions = new ProductionData[message.Productions.Count];

            for (var i = 0; i < productions.Length; i++)
            {
                if (message.Productions[i].RecipeId > 0)
                {
                    productions[i] = ProductionBuilder.Build(playerId == PlayerService.MyPlayerId, message.Productions[i]);
                }
            }

            // Replaces the whole set: every stored entry is removed first, then the new ones are
            // added. For the local player, this fires a removal event and an add event for each
            // entry.
            ProductionService.SetProductionData(playerId == PlayerService.MyPlayerId, productions);
        }

        public override void HandleLostRequest()
        {
            //No prediction, nothing to do
        }

        public static void Send(long playerId, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new ProductionInfoServerAction(playerId, successCallback, failureCallback));
        }
    }
}
