/*
 * Cheat action that asks the server to reset the player's balloon offer, then fetches fresh
 * balloon info whether the reset succeeds or fails. Nothing is predicted locally.
 */
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class ResetBalloonOfferCheatServerAction : AServerAction<ResetBalloonOfferCheatRequest, ResetBalloonOfferCheatResponse>
    {
        private readonly long playerId;

        private ResetBalloonOfferCheatServerAction()
        {
            playerId = PlayerService.MyPlayerId;
        }

        public override int CommandId => (int)CommandType.ResetBalloonOfferCheatRequest;

        protected override void PredictClient()
        {

        }

        protected override void RollbackPrediction()
        {

        }

        /// <summary>
        /// A lost request is not resent, unlike the other balloon actions.
        /// </summary>
        public override void HandleLostRequest()
        {

        }

        public override Google.Protobuf.IMessage CreateRequestMessage()
        {
            return new ResetBalloonOfferCheatRequest
            {
                PlayerId = playerId
            };
        }

        /// <summary>
        /// The reset response itself is not read; the balloon state is reloaded through
        /// BalloonInfoServerAction instead.
        /// </summary>
        protected override void HandleResponse(ResetBalloonOfferCheatResponse message)
        {
            BalloonInfoServerAction.Send();
        }

        protected override void HandleError(ResetBalloonOfferCheatResponse message, StatusCode statusType)
        {
            BalloonInfoServerAction.Send();
        }

        public static void Send()
        {
            NetworkService.Request(new ResetBalloonOfferCheatServerAction());
        }
    }
}
