/*
 * Asks the server to buy a coop buff for one improvement id and applies the result locally. Send
 * builds the action from the coop, player and improvement ids, and CreateRequestMessage copies
 * them into the request. HandleResponse removes the returned cost from the coop inventory and
 * hands the returned buff to BuffService. PredictClient and RollbackPrediction are empty, so no
 * local state changes before the server answers.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System;
using System.Collections.Generic;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

namespace PELSALIA.AoK
{
    public class BuyCoopBuffServerAction : AServerAction<BuyCoopBuffRequest, BuyCoopBuffResponse>
    {
        private readonly long coopId;
        private readonly long playerId;
        private readonly int improvementId;

        public BuyCoopBuffServerAction() : base() { }

        private BuyCoopBuffServerAction(Action successCallback, Action<StatusCode> failureCallback, long coopId,
            long playerId, int improvementId) : base(successCallback, failureCallback)
        {
            this.coopId = coopId;
            this.playerId = playerId;
            this.improvementId = improvementId;
        }

        public override int CommandId => (int)BUY_COOP_BUFF;
        public override IMessage CreateRequestMessage()
        {
            return new BuyCoopBuffRequest
            {
                CoopId = coopId,
                PlayerId = playerId,
                ImprovementId = improvementId
            };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(BuyCoopBuffResponse message, StatusCode statusType)
        {
        }

        /// <summary>
        /// The amounts removed come from the response rather than from balancing data, so the
        /// client deducts what the server reports as charged.
        /// </summary>
        protected override void HandleResponse(BuyCoopBuffResponse message)
        {
            var serverCost = new List<ResourceChangeVO>(message.Cost.Count);
            // Get Cost from Message to remove in InventoryItems
            for (int i = 0; i < message.Cost.Count; i++)
            {
                var param = message.Cost[i];
                // TypeId is cast straight to ResourcesType, so server resource ids must equal the
                // balancing enum values.
                serverCost.Add(new ResourceChangeVO((PELSALIA.AoK.Generated.Balancing.ResourcesType)param.TypeId, param.Amount));
            }

            CoopInventoryService.DecreaseValueRange(serverCost);
            BuffService.UpdateWithServerData(message.Buff, BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);
        }

        public override void HandleLostRequest()
        {
        }

        /// <summary>
        /// The ids are sent exactly as given, and both callbacks default to null.
        /// </summary>
        public static void Send(long coopId, long playerId, int improvementId, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new BuyCoopBuffServerAction(successCallback, failureCallback, coopId, playerId, improvementId));
        }
    }
}
