/*
 * Sends a request under command 526 that gives an event new start and end offsets in seconds,
 * which go to the server unchanged. The action makes no prediction and ignores errors and lost
 * requests.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class UpdateEventEasyCheatServerAction : AServerAction<UpdateEventEasyCheatRequest, UpdateEventEasyCheatResponse>
    {
        private readonly int eventId;
        private readonly int startInSeconds;
        private readonly int endInSeconds;

        private UpdateEventEasyCheatServerAction(int eventId, int startInSeconds, int endInSeconds)
        {
            this.eventId = eventId;
            this.startInSeconds = startInSeconds;
            this.endInSeconds = endInSeconds;
        }

        public override int CommandId => 526;

        public override IMessage CreateRequestMessage()
        {
            return new UpdateEventEasyCheatRequest()
            {
                EventId = eventId,
                StartInSeconds = startInSeconds,
                EndInSeconds = endInSeconds,
            };
        }

        public override void HandleLostRequest()
        {
        }

        protected override void PredictClient()
        {
            
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(UpdateEventEasyCheatResponse message, StatusCode statusType)
        {
        }

        protected override void HandleResponse(UpdateEventEasyCheatResponse message)
        {
            // On success the client requests the player's farm event info and quest info again
            // instead of reading anything from the response, passing null for both remaining
            // arguments.
            FarmEventInfoServerAction.Send(PlayerService.MyPlayerId,null,null);
            QuestInfoServerAction.Send(PlayerService.MyPlayerId,null,null);
        }

        /// <summary>
        /// This is the only way to create the action, since its constructor is private.
        /// </summary>
        public static void Send(int eventId, int startInSeconds, int endInSeconds)
        {
            NetworkService.Request(new UpdateEventEasyCheatServerAction(eventId, startInSeconds, endInSeconds));
        }
    }
}
