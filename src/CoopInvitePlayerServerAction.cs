/*
 * Invites another player to the current player's coop. The constructor reads the player's own coop
 * id and player id when the action is created, so only the invited player id comes from Send.
 * Nothing is predicted or updated on success. On failure, HandleError turns off the general error
 * dialog, so a caller that wants to show the failure has to do it in failureCallback.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

namespace PELSALIA.AoK
{
    public class CoopInvitePlayerServerAction : AServerAction<CoopInvitePlayerRequest, CoopInvitePlayerResponse>
    {
        private readonly long coopId;
        private readonly long ownPlayerId;
        private readonly long invitedPlayerId;

        private CoopInvitePlayerServerAction(long invitedPlayerId, Action successCallback,
            Action<StatusCode> failureCallback) : base(successCallback, failureCallback)
        {
            this.invitedPlayerId = invitedPlayerId;
            // We need the own player id and coop id for the request and can fetch it here since we don't predict them
            coopId = CoopService.MyCoopId;
            ownPlayerId = PlayerService.MyPlayerId;
        }

        public override int CommandId => (int)COOP_INVITE;
        public override IMessage CreateRequestMessage()
        {
            return new CoopInvitePlayerRequest
            {
                CoopId = coopId,
                PlayerId = ownPlayerId,
                PlayerIdToInvite = invitedPlayerId
            };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        /// <summary>
        /// This runs for every error status, so no status shows the general dialog for this
        /// request.
        /// </summary>
        protected override void HandleError(CoopInvitePlayerResponse message, StatusCode statusType)
        {
            // Do not show the general error dialog
            ShowGeneralErrorDialog = false;
        }

        protected override void HandleResponse(CoopInvitePlayerResponse message)
        {
        }

        public override void HandleLostRequest()
        {
        }

        public static void Send(long invitedPlayerId, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new CoopInvitePlayerServerAction(invitedPlayerId, successCallback, failureCallback));
        }
    }
}
