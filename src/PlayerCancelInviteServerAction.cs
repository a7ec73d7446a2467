/*
 * Sends a cancel-invite request carrying only the local player's id. The optional callbacks given
 * to Send are passed to the base, and the reply itself is not read.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public class PlayerCancelInviteServerAction : AServerAction<PlayerCancelInviteRequest, PlayerCancelInviteResponse> {

        /// <summary>
        /// The class has no fields, so the callbacks are the only state passed in.
        /// </summary>
        private PlayerCancelInviteServerAction(Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback) { }

        public override int CommandId {
            get { return 199; }
        }

        public override Google.Protobuf.IMessage CreateRequestMessage() {
            // The player id is read when the request message is built, not when the action is
            // constructed.
            return new PlayerCancelInviteRequest {
                PlayerId = PlayerService.MyPlayerId
            };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        protected override void HandleError(PlayerCancelInviteResponse message, StatusCode statusType) { }

        protected override void HandleResponse(PlayerCancelInviteResponse message) {
                    
        }

        public override void HandleLostRequest() { }

        public static void Send(Action successCallback = null, Action<StatusCode> failureCallback = null) {
            NetworkService.Request(new PlayerCancelInviteServerAction(successCallback, failureCallback));
        }
    }
}
