/*
 * Sends a request under command 515 that sets the local player's league, then applies the league
 * id the server returns. The player id is read from PlayerService when the action is built, which
 * only Send does. Prediction, errors and lost requests get no handling.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class UpdatePlayerLeagueCheatServerAction : AServerAction<UpdatePlayerLeagueCheatRequest, UpdatePlayerLeagueCheatResponse>
    {
        private readonly long playerId;
        private readonly int targetLeagueId;

        private UpdatePlayerLeagueCheatServerAction(int targetLeagueId)
        {
            playerId = PlayerService.MyPlayerId;
            this.targetLeagueId = targetLeagueId;
        }

        public override int CommandId => 515;

        public override IMessage CreateRequestMessage()
        {
            return new UpdatePlayerLeagueCheatRequest()
            {
                PlayerId = playerId,
                LeagueId = targetLeagueId
            };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(UpdatePlayerLeagueCheatResponse message, StatusCode statusType)
        {
        }

        protected override void HandleResponse(UpdatePlayerLeagueCheatResponse message)
        {
            // The stored league comes from the response, so the server's value wins over the one
            // requested.
            PlayerService.UpdateLeagueLevel(message.LeagueId);
        }

        public override void HandleLostRequest()
        {
        }

        public static void Send(int targetLeagueId)
        {
            NetworkService.Request(new UpdatePlayerLeagueCheatServerAction(targetLeagueId));
        }
    }
}
