/*
 * Requests co-op league information from the server under command id 413 and applies the answer to
 * the co-op and league services. Send creates an instance with an event id and a save flag, and it
 * passes the instance to NetworkService. The player and co-op ids are captured when the instance
 * is built, and CreateRequestMessage packs them with the event id. HandleResponse stores the
 * league level and updates event points. The prediction, rollback, lost-request and error hooks do
 * nothing.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class CoopLeagueInfoServerAction : AServerAction<CoopLeagueInfoRequest, CoopLeagueInfoResponse>
    {
        private readonly int eventId;
        private readonly long playerId;
        private readonly long coopId;
        private readonly bool saveLeagueLevel;

        public CoopLeagueInfoServerAction()
        {
            RetryOnReconnect = true;
            
            // When no player or co-op is loaded yet, the id keeps its default of 0, and that 0 is
            // sent in the request.
            if (PlayerService.MyPlayer != null)
            {
                playerId = PlayerService.MyPlayerId;
            }

            if (CoopService.MyCoop != null)
            {
                coopId = CoopService.MyCoopId;
            }
        }
        
        /// <summary>
        /// Only Send uses this constructor. It repeats the id capture so that ids are read at the
        /// moment of sending.
        /// </summary>
        private CoopLeagueInfoServerAction(int eventId, bool saveLeagueLevel)
        {
            RetryOnReconnect = true;
            
            this.eventId = eventId;
            this.saveLeagueLevel = saveLeagueLevel;

            if (PlayerService.MyPlayer != null)
            {
                playerId = PlayerService.MyPlayerId;
            }

            if (CoopService.MyCoop != null)
            {
                coopId = CoopService.MyCoopId;
            }
        }

        public override int CommandId => 413;

        protected override void PredictClient() {}

        protected override void RollbackPrediction() {}

        public override void HandleLostRequest() {}

        public override Google.Protobuf.IMessage CreateRequestMessage()
        {
            return new CoopLeagueInfoRequest
            {
                EventId = eventId,
                PlayerId = playerId,
                CoopId = coopId
            };
        }

        protected override void HandleResponse(CoopLeagueInfoResponse message)
        {
            // The league level is stored when no event was named (the default 0) or when the
            // caller asks for it. Send() stores it, Send(5) does not, and Send(5, true) does.
            if (eventId == 0 || saveLeagueLevel)
            {
                CoopService.UpdateLeagueLevel(message.LeagueId);
            }
            
            // When progress is present, points go to the event id that the response carries, which
            // may differ from the requested one.
            if (message.EventProgress != null)
            {
                LeagueService.UpdatePoints(message.EventProgress.EventId, message.EventProgress.Points);
            }
            else if (eventId > 0)
            {
                LeagueService.UpdatePoints(eventId, 0);
            }
        }

        protected override void HandleError(CoopLeagueInfoResponse message, StatusCode statusType)
        {
        }

        public static void Send(int eventId = 0, bool saveLeagueLevel = false)
        {
            CoopLeagueInfoServerAction action = new CoopLeagueInfoServerAction(eventId, saveLeagueLevel);
            NetworkService.Request(action, false);
        }
    }
}
