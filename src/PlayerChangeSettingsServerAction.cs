/*
 * Sends the own player's coop-invite setting and AppsFlyer id, and applies the invite setting
 * locally before the server answers. The private constructor captures the own player id and both
 * values. PredictClient sets AcceptsCoopInvites to the inverse of blockCoopInvites.
 * RollbackPrediction writes blockCoopInvites itself, so after a rollback the flag is the inverse
 * of the prediction, whatever it held before. The answer itself updates nothing.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Stores the player's settings on the server: whether coop invites are blocked, and the
    /// AppsFlyer id.
    /// </summary>
    public class PlayerChangeSettingsServerAction : AServerAction<PlayerChangeSettingsRequest, PlayerChangeSettingsResponse>
    {
        private readonly long playerId;
        private readonly bool blockCoopInvites;
        private readonly string appsFlyerId;

        /// <summary>
        /// Leaves playerId at 0, blockCoopInvites false and appsFlyerId null; Send in this class
        /// uses only the private constructor.
        /// </summary>
        public PlayerChangeSettingsServerAction() { }

        private PlayerChangeSettingsServerAction(bool blockCoopInvites, string appsFlyerId)
        {
            playerId = PlayerService.MyPlayerId;
            this.blockCoopInvites = blockCoopInvites;
            this.appsFlyerId = appsFlyerId;
        }

        public override int CommandId => 41;

        public override IMessage CreateRequestMessage()
        {
            return new PlayerChangeSettingsRequest
            {
                PlayerId = playerId,
                BlockCoopInvites = blockCoopInvites,
                AppsFlyerId = appsFlyerId
            };
        }

        protected override void PredictClient()
        {
            // When no own player is loaded, there is no flag to predict.
            if (PlayerService.MyPlayer != null)
            {
                PlayerService.MyPlayer.AcceptsCoopInvites = !blockCoopInvites;
            }
        }

        protected override void RollbackPrediction()
        {
            if (PlayerService.MyPlayer != null)
            {
                PlayerService.MyPlayer.AcceptsCoopInvites = blockCoopInvites;
            }
        }

        protected override void HandleError(PlayerChangeSettingsResponse message, StatusCode statusType) { }

        protected override void HandleResponse(PlayerChangeSettingsResponse message) { }

        public override void HandleLostRequest() { }

        public static void Send(bool blockCoopInvites, string appsFlyerId)
        {
            NetworkService.Request(new PlayerChangeSettingsServerAction(blockCoopInvites, appsFlyerId), false);
        }
    }
}
