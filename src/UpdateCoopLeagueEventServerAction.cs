/*
 * Handles the co-op league event update command by passing the event id and points from the
 * response to LeagueService.UpdatePoints. No request message is built, and the prediction,
 * rollback, error and lost-request handlers do nothing.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Balancing;
using DG.Tweening;

namespace PELSALIA.AoK
{
    public class UpdateCoopLeagueEventServerAction : AServerAction<UpdateCoopLeagueEventRequest, UpdateCoopLeagueEventResponse>
    {
        public UpdateCoopLeagueEventServerAction() { }

        public override int CommandId => 433;

        protected override void PredictClient() {}

        protected override void RollbackPrediction() {}

        public override IMessage CreateRequestMessage()
        {
            return null;
        }

        protected override void HandleResponse(UpdateCoopLeagueEventResponse message)
        {
            // Points are cast to int before being passed on.
            LeagueService.UpdatePoints(message.EventId, (int)message.Points);
        }

        protected override void HandleError(UpdateCoopLeagueEventResponse message, StatusCode statusType) { }

        public override void HandleLostRequest() { }
    }
}
