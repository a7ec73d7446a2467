/*
 * Requests the player's league info for an event and passes the result to the player, collection
 * league and league services. Send takes the event id, 0 by default, and whether to save the
 * league level. Both constructors turn on RetryOnReconnect and take the player id only when a
 * player is loaded.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class PlayerLeagueInfoServerAction : AServerAction<PlayerLeagueInfoRequest, PlayerLeagueInfoResponse>
    {
        private readonly int eventId;
        private readonly long playerId;
        private readonly bool saveLeagueLevel;

        public PlayerLeagueInfoServerAction()
        {
            RetryOnReconnect = true;
            // Without a loaded player, playerId stays 0.
            if (PlayerService.MyPlayer != null)
                playerId = PlayerService.MyPlayerId;
        }

        private PlayerLeagueInfoServerAction(int eventId, bool saveLeagueLevel)
        {
            RetryOnReconnect = true;
            this.saveLeagueLevel = saveLeagueLevel;
            this.eventId = eventId;
            if (PlayerService.MyPlayer != null)
                playerId = PlayerService.MyPlayerId;
        }

        public override int CommandId => 411;

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() { }

        public override IMessage CreateRequestMessage()
        {
            return new PlayerLeagueInfoRequest
            {
                EventId = eventId,
                PlayerId = playerId,
            };
        }

        protected override void HandleResponse(PlayerLeagueInfoResponse message)
        {
            // The league level is saved for the default event id 0, or when the caller asks for
            // it, as LeagueDialog does.
            if ((eventId == 0) || saveLeagueLevel)
            {
                PlayerService.UpdateLeagueLevel(message.LeagueId);
            }

            var eventData = message.EventProgress;
            var collectionLeague = CollectionLeagueService.GetRunningLeagueForPlayer();
            // Progress for the player's running collection league also updates that league's
            // points and the collect league level.
            if (eventData != null && collectionLeague?.Id == eventData.EventId)
            {
                collectionLeague.Points = eventData.Points;
                PlayerService.UpdateCollectLeagueLevel(eventData.LeagueId);
            }
            // Points come from the progress when it is present; otherwise a positive requested
            // event gets 0. Send(7) with no progress calls UpdatePoints(7, 0), and with event id 0
            // nothing is updated.
            if (eventData != null)
                LeagueService.UpdatePoints(eventData.EventId, eventData.Points);
            else if (eventId > 0)
                LeagueService.UpdatePoints(eventId, 0);
        }

        protected override void HandleError(PlayerLeagueInfoResponse message, StatusCode statusType) { }

        public static void Send(int eventId = 0, bool saveLeagueLevel = false) => NetworkService.Request(new PlayerLeagueInfoServerAction(eventId, saveLeagueLevel));

    }
}
