/*
 * Fetches the improvement levels of one coop and stores each one in CoopService. Send takes the
 * player and coop ids, the request carries both, and HandleResponse calls SetImprovement once per
 * returned improvement. Nothing is predicted, and errors leave the stored levels as they were.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

namespace PELSALIA.AoK
{
    public class CoopImprovementInfoServerAction : AServerAction<CoopImprovementInfoRequest, CoopImprovementInfoResponse>
    {
        private readonly long playerId;
        private readonly long coopId;

        /// <summary>
        /// Takes playerId before coopId, in the same order as Send.
        /// </summary>
        private CoopImprovementInfoServerAction(long playerId, long coopId, Action successCallback = null,
            Action<StatusCode> failureCallback = null) : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            this.coopId = coopId;
        }

        public override int CommandId => (int)COOP_IMPROVEMENT_INFO;
        public override IMessage CreateRequestMessage()
        {
            return new CoopImprovementInfoRequest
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

        protected override void HandleError(CoopImprovementInfoResponse message, StatusCode statusType)
        {
        }

        protected override void HandleResponse(CoopImprovementInfoResponse message)
        {
            // This loop touches only the improvements listed in the response.
            for (int i = 0; i < message.Improvement.Count; i++)
            {
                var improvement = message.Improvement[i];
                // Uses the coopId field from the request, not an id from the response, so levels
                // are filed under the coop that was asked for.
                CoopService.SetImprovement(coopId, improvement.ImprovementId, improvement.Level);
            }
        }

        public override void HandleLostRequest()
        {
        }

        public static void Send(long playerId, long coopId, Action successCallback = null,
            Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new CoopImprovementInfoServerAction(playerId, coopId, successCallback, failureCallback));
        }
    }
}
