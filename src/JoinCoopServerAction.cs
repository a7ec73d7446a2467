/*
 * Joins the local player to a coop chosen by id. On success the player's coop id and the joined
 * coop are set, full coop info is requested, and a pending invitation from that coop is cleared.
 * On failure, player info and coop info are both requested again, with no callbacks.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public class JoinCoopServerAction : AServerAction<JoinCoopRequest, JoinCoopResponse> {
        private readonly long playerId;
        private readonly long coopId;

        private JoinCoopServerAction(long coopId, Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback) {
            playerId = PlayerService.MyPlayerId;
            this.coopId = coopId;
        }

        public override int CommandId {
            get { return 152; }
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() { }

        public override Google.Protobuf.IMessage CreateRequestMessage() {
            return new JoinCoopRequest {
                                           PlayerId = playerId,
                                           CoopId = coopId
                                       };
        }

        protected override void HandleResponse(JoinCoopResponse message) {
            PlayerService.MyPlayer.CoopId = message.Coop.Id;
            // The reply is merged with any stored record for that coop before the join is applied.
            CoopService.JoinCoop(CoopFactory.Build(message.Coop, CoopService.GetCoop(message.Coop.Id)));

            // request coop info after id was set
            CoopInfoServerAction.Send(coopId, null);
            
            CoopInvitationData activeInvitation = CoopService.GetPendingCoopInvitation();

            // Only an invitation from the coop just joined is cleared; one from another coop stays
            // pending.
            if(activeInvitation != null && activeInvitation.InvitingCoopId == message.Coop.Id) {
                CoopService.SetPendingCoopInvitation(null);
            }
        }

        protected override void HandleError(JoinCoopResponse message, StatusCode statusType) {
            // update player 
            PlayerInfoServerAction.Send(playerId, null);
            // Coop info is refreshed for the requested id, whatever the error code.
            CoopInfoServerAction.Send(coopId, null);
        }

        public static void Send(long coopId, Action successCallback, Action<StatusCode> failureCallback) {
            NetworkService.Request(new JoinCoopServerAction(coopId, successCallback, failureCallback));
        }
    }
}
