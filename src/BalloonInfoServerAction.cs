/*
 * Network action that asks the server for the player's balloon state and hands the reply to
 * BalloonService.SetBalloon; Send can also ask for the ad cooldown to be activated.
 */
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class BalloonInfoServerAction : AServerAction<BalloonInfoRequest, BalloonInfoResponse>
    {
        private readonly long playerId;
        private readonly bool activateAdCooldown;

        /// <summary>
        /// The public form never requests the cooldown. The player id is captured when the action
        /// is constructed.
        /// </summary>
        public BalloonInfoServerAction()
        {
            playerId = PlayerService.MyPlayerId;
            activateAdCooldown = false;
        }
        
        private BalloonInfoServerAction(bool activateAdCooldown)
        {
            playerId = PlayerService.MyPlayerId;
            this.activateAdCooldown = activateAdCooldown;
        }

        public override int CommandId => (int)CommandType.CommandBalloonInfoRequest;

        /// <summary>
        /// Nothing is predicted locally because this request only reads state, so there is also
        /// nothing to roll back.
        /// </summary>
        protected override void PredictClient()
        {
            
        }

        protected override void RollbackPrediction()
        {
            
        }

        /// <summary>
        /// A lost request is resent as the same instance, with its original player id and flag.
        /// </summary>
        public override void HandleLostRequest()
        {
            NetworkService.Request(this);
        }

        public override Google.Protobuf.IMessage CreateRequestMessage()
        {
            return new BalloonInfoRequest
            {
                PlayerId = playerId,
                ActivateCooldown = activateAdCooldown
            };
        }

        protected override void HandleResponse(BalloonInfoResponse message)
        {
            BalloonService.SetBalloon(message.BalloonContentId, message.BalloonLevel, message.RemainingTime, message.BalloonOfferBufferTime);
        }

        /// <summary>
        /// Errors are ignored, and the balloon keeps its last known state.
        /// </summary>
        protected override void HandleError(BalloonInfoResponse message, StatusCode statusType)
        {
            
        }
        
        public static void Send(bool activateAdCooldown = false)
        {
            NetworkService.Request(new BalloonInfoServerAction(activateAdCooldown));
        }
    }
}
