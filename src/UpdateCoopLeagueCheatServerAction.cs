/*
 * Sends a request under command 516 that sets the player's own coop to a given league, then
 * applies the league the server returns. Only Send can build the action, and the coop id is read
 * when it is created. The action makes no prediction and ignores errors and lost requests.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class UpdateCoopLeagueCheatServerAction : AServerAction<UpdateCoopLeagueCheatRequest, UpdateCoopLeagueCheatResponse>
    {
        private readonly long coopId;
        private readonly int targetLeagueId;

        private UpdateCoopLeagueCheatServerAction(int targetLeagueId)
        {
            coopId = CoopService.MyCoopId;
            this.targetLeagueId = targetLeagueId;
        }

        public override int CommandId => 516;

        public override IMessage CreateRequestMessage()
        {
            return new UpdateCoopLeagueCheatRequest()
            {
                CoopId = coopId,
                LeagueId = targetLeagueId
            };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(UpdateCoopLeagueCheatResponse message, StatusCode statusType)
        {
        }

        protected override void HandleResponse(UpdateCoopLeagueCheatResponse message)
        {
            // Uses the league id from the response, not the one that was requested.
            CoopService.UpdateLeagueLevel(message.LeagueId);
        }

        public override void HandleLostRequest()
        {
        }

        public static void Send(int targetLeagueId)
        {
            NetworkService.Request(new UpdateCoopLeagueCheatServerAction(targetLeagueId));
        }
    }
}
