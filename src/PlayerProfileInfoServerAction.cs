/*
 * Requests any player's profile and passes it on through PlayerService.ForwardPlayerProfileData;
 * it never calls SetPlayer. The answer's player fields fill a new PlayerData, whose LeagueLevel
 * comes from PlayerLeagueId. The coop league, coop level and coop name travel next to it in
 * PlayerProfileData. No local state changes before the answer, so the prediction, rollback, error
 * and lost-request hooks are empty, and no RetryOnReconnect is set.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Loads the profile of any player (name, level, picture, coop and leagues) and hands it to
    /// PlayerService.ForwardPlayerProfileData.
    /// </summary>
    public class PlayerProfileInfoServerAction : AServerAction<PlayerProfileInfoRequest, PlayerProfileInfoResponse>
    {
        private readonly long playerId;

        public PlayerProfileInfoServerAction() { }

        private PlayerProfileInfoServerAction(long playerId)
        {
            this.playerId = playerId;
        }

        public override int CommandId => 61;

        public override IMessage CreateRequestMessage()
        {
            return new PlayerProfileInfoRequest { PlayerId = playerId };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        protected override void HandleError(PlayerProfileInfoResponse message, StatusCode statusType) { }

        protected override void HandleResponse(PlayerProfileInfoResponse message)
        {
            // CollectionLeagueLevel is not filled here, so it keeps its default.
            var player = new PlayerData
            {
                PlayerId = message.PlayerId,
                PlayerName = message.Name,
                Xp = message.Xp,
                Level = message.Level,
                CoopId = message.CoopId,
                PlayerProfilePictureId = message.ProfilePictureId,
                LeagueLevel = message.PlayerLeagueId,
                AcceptsCoopInvites = message.AcceptsCoopInvites
            };

            // PlayerLeagueId is used twice: as the PlayerData's LeagueLevel and as the last
            // constructor argument.
            PlayerService.ForwardPlayerProfileData(new PlayerProfileData(player, message.CoopLeagueId, message.CoopLevel,
                message.CoopName, message.PlayerLeagueId));
        }

        public override void HandleLostRequest() { }

        public static void Send(long playerId)
        {
            NetworkService.Request(new PlayerProfileInfoServerAction(playerId), false);
        }
    }
}
