/*
 * Buys or upgrades a coop improvement through the server and mirrors the outcome on the client.
 * Send captures the player, coop and improvement ids, and CreateRequestMessage packs them.
 * HandleResponse deducts the server-reported cost from the coop inventory, passes the returned
 * buff to BuffService and stores the improvement's new level. Nothing is predicted, so local data
 * changes only in HandleResponse.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

namespace PELSALIA.AoK
{
    public class BuyCoopImprovementServerAction : AServerAction<BuyCoopImprovementRequest, BuyCoopImprovementResponse>
    {
        private readonly long playerId;
        private readonly long coopId;
        private readonly int improvementId;

        public BuyCoopImprovementServerAction() : base() { }

        private BuyCoopImprovementServerAction(Action successCallback, Action<StatusCode> failureCallback, long playerId, long coopId,
            int improvementId) : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            this.coopId = coopId;
            this.improvementId = improvementId;
        }

        public override int CommandId => (int)BUY_COOP_IMPROVEMENT;
        public override IMessage CreateRequestMessage()
        {
            return new BuyCoopImprovementRequest
            {
                CoopId = coopId,
                ImprovementId = improvementId,
                PlayerId = playerId,
            };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(BuyCoopImprovementResponse message, StatusCode statusType)
        {
        }

        protected override void HandleResponse(BuyCoopImprovementResponse message)
        {
            // The array is sized to the cost list, so each cost entry fills exactly one slot, and
            // an empty cost list gives an empty array.
            var cost = new ResourceChangeVO[message.Cost.Count];
            // Get items from Message to remove in InventoryItems
            for (int i = 0; i < message.Cost.Count; i++)
            {
                var param = message.Cost[i];
                cost[i] = new ResourceChangeVO((PELSALIA.AoK.Generated.Balancing.ResourcesType)param.TypeId, param.Amount);
            }

            CoopInventoryService.DecreaseValueRange(cost);
            BuffService.UpdateWithServerData(message.Buff, BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);
            // The coop id and level come from the response, not from the fields that were sent, so
            // the stored level is whatever the server reports.
            CoopService.SetImprovement(message.CoopId, message.Improvement.ImprovementId, message.Improvement.Level);
        }

        public override void HandleLostRequest()
        {
        }

        /// <summary>
        /// Takes playerId before coopId, the reverse of BuyCoopBuffServerAction.Send; both are
        /// long, so a call with the ids swapped still compiles and sends the wrong ids.
        /// </summary>
        public static void Send(long playerId, long coopId, int improvementId,
            Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new BuyCoopImprovementServerAction(successCallback, failureCallback, playerId, coopId, improvementId));
        }
    }
}
