/*
 * Fetches the buff data of one coop and passes it to BuffService using ShouldKeepOldBuffs. The
 * action holds only the coop and player ids given to Send, makes no prediction and leaves local
 * state unchanged on error.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

namespace PELSALIA.AoK
{
    public class CoopBuffInfoServerAction : AServerAction<CoopBuffInfoRequest, CoopBuffInfoResponse>
    {
        private readonly long coopId;
        private readonly long playerId;

        /// <summary>
        /// The only constructor is private, so instances are created through Send.
        /// </summary>
        private CoopBuffInfoServerAction(Action successCallback, Action<StatusCode> failureCallback, long coopId,
            long playerId) : base(successCallback, failureCallback)
        {
            this.coopId = coopId;
            this.playerId = playerId;
        }

        public override int CommandId => (int)COOP_BUFF_INFO;
        public override IMessage CreateRequestMessage()
        {
            return new CoopBuffInfoRequest
            {
                CoopId = coopId,
                PlayerId = playerId
            };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(CoopBuffInfoResponse message, StatusCode statusType)
        {
        }

        protected override void HandleResponse(CoopBuffInfoResponse message)
        {
            // Passes the same ShouldKeepOldBuffs mode as the buy actions in
            // BuyCoopBuffServerAction and BuyCoopImprovementServerAction.
            BuffService.UpdateWithServerData(message.Buff, BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);
        }

        public override void HandleLostRequest()
        {
        }

        /// <summary>
        /// Takes coopId before playerId, and both callbacks default to null.
        /// </summary>
        public static void Send(long coopId, long playerId, Action successCallback = null,
            Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new CoopBuffInfoServerAction(successCallback, failureCallback, coopId, playerId));
        }
    }
}
