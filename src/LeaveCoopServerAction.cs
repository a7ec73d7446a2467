/*
 * Takes the local player out of their coop. Ids are captured when Send builds the action. The
 * reply clears local coop state only if it names the coop the player is currently in. On error,
 * player info and coop info are requested again.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public class LeaveCoopServerAction : AServerAction<LeaveCoopRequest, LeaveCoopResponse> {
        private readonly long playerId;
        private readonly long coopId;

        /// <summary>
        /// This parameterless constructor leaves both ids at zero and passes no callbacks.
        /// </summary>
        public LeaveCoopServerAction() {}

        private LeaveCoopServerAction(Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback) {
            playerId = PlayerService.MyPlayerId;
            coopId = CoopService.MyCoopId;
        }

        public override int CommandId {
            get { return 153; }
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() { }

        public override Google.Protobuf.IMessage CreateRequestMessage() {
            return new LeaveCoopRequest {
                                            PlayerId = playerId,
                                            CoopId = coopId
                                        };
        }

        protected override void HandleResponse(LeaveCoopResponse message) {
            // A reply naming a different coop, for example after a switch, changes nothing.
            if(message.CoopId == CoopService.MyCoopId) {
                CoopService.DeleteMyCoop();
                // Any running project ends as not completed.
                CoopProjectsService.FinishRunningProject(false);
            }
        }

        protected override void HandleError(LeaveCoopResponse message, StatusCode statusType) {
            // update player 
            PlayerInfoServerAction.Send(playerId, null);
            // This refresh uses the captured coop id.
            CoopInfoServerAction.Send(coopId, null);
        }

        public static void Send(Action successCallback = null, Action<StatusCode> failureCallback = null) {
            NetworkService.Request(new LeaveCoopServerAction(successCallback, failureCallback));
        }
    }
}
