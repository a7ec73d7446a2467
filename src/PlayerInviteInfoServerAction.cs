/*
 * Asks the server for the local player's active coop invitations under command 198 and hands the
 * result to CoopService. Send builds the action with the optional callbacks and queues it on
 * NetworkService. CreateRequestMessage sends PlayerService.MyPlayerId. HandleResponse either
 * passes each returned invite on or clears the pending invitation. Prediction, rollback, error and
 * lost-request handling do nothing here.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class PlayerInviteInfoServerAction : AServerAction<PlayerInviteInfoRequest, PlayerInviteInfoResponse>
    {
        private PlayerInviteInfoServerAction(System.Action successCallback, System.Action<StatusCode> failureCallback) : base(successCallback, failureCallback) { }

        /// <summary>
        /// Parameterless constructor. It passes no callbacks on, unlike the private one used by
        /// Send.
        /// </summary>
        public PlayerInviteInfoServerAction()
        {
            
        }
        public override int CommandId => 198;

        public override IMessage CreateRequestMessage()
        {
            return new PlayerInviteInfoRequest()
            {
                PlayerId = PlayerService.MyPlayerId
            };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(PlayerInviteInfoResponse message, StatusCode statusType)
        {
        }

        /// <summary>
        /// Each invite is passed to SetPendingCoopInvitation in response order, one call per
        /// invite. A null or empty list sets the pending invitation to null.
        /// </summary>
        protected override void HandleResponse(PlayerInviteInfoResponse message)
        {
            if (message.ActiveInvite != null && message.ActiveInvite.Count > 0)
            {
                foreach (var coopInviteParam in message.ActiveInvite)
                {
                    CoopService.SetPendingCoopInvitation(new CoopInvitationData(coopInviteParam.CoopId, coopInviteParam.HostName));
                }
            }
            else
            {
                CoopService.SetPendingCoopInvitation(null);
            }
        }

        public override void HandleLostRequest()
        {
        }

        public static void Send(System.Action successCallback = null, System.Action<StatusCode> failureCallback = null)
        {
            var action = new PlayerInviteInfoServerAction(successCallback, failureCallback);
            NetworkService.Request(action);
        }
    }
}
