/*
 * Sends a coop invite info request for a coop id and a player id. No local state is read or
 * written: PredictClient, RollbackPrediction, HandleError and HandleResponse are all empty. Any
 * reaction to the result is therefore left to the callbacks given to Send.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

namespace PELSALIA.AoK
{
    public class CoopInviteInfoServerAction : AServerAction<CoopInviteInfoRequest, CoopInviteInfoResponse>
    {
        private readonly long coopId;
        private readonly long playerId;

        public CoopInviteInfoServerAction() : base() { }

        /// <summary>
        /// Takes coopId before playerId, matching Send; both are long, so swapped arguments still
        /// compile.
        /// </summary>
        private CoopInviteInfoServerAction(long coopId, long playerId, Action successCallback = null,
            Action<StatusCode> failureCallback = null) : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            this.coopId = coopId;
        }

        public override int CommandId => (int)COOP_INVITE_INFO;
        public override IMessage CreateRequestMessage()
        {
            return new CoopInviteInfoRequest
            {
                PlayerId = playerId,
                CoopId = coopId
            };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(CoopInviteInfoResponse message, StatusCode statusType)
        {
        }

        /// <summary>
        /// The response content is not read.
        /// </summary>
        protected override void HandleResponse(CoopInviteInfoResponse message)
        {
        }

        public override void HandleLostRequest()
        {
        }

        public static void Send(long coopId, long playerId, Action successCallback = null,
            Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new CoopInviteInfoServerAction(coopId, playerId, successCallback, failureCallback));
        }
    }
}
