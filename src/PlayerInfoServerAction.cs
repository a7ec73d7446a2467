/*
 * Requests one player's info and stores a new PlayerData built from the answer through
 * PlayerService.SetPlayer. The player id and the success and failure callbacks are fixed at
 * construction; the callbacks go to the base class, and RetryOnReconnect is set. Before the object
 * is stored, both league levels are copied from the PlayerData that PlayerService already holds
 * for the same id, since they are not taken from the answer.
 */
using System;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Loads a player's name, xp, level, coop and profile picture. For the own player the league
    /// levels stay as they are, since the league info actions keep them.
    /// </summary>
    public class PlayerInfoServerAction : AServerAction<PlayerInfoRequest, PlayerInfoResponse>
    {
        private readonly long playerId;

        public PlayerInfoServerAction() { }

        private PlayerInfoServerAction(long playerId, Action successCallback, Action<StatusCode> failureCallback)
            : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            RetryOnReconnect = true;
        }

        public override int CommandId => 50;

        public override IMessage CreateRequestMessage()
        {
            return new PlayerInfoRequest { PlayerId = playerId };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        protected override void HandleError(PlayerInfoResponse message, StatusCode statusType) { }

        protected override void HandleResponse(PlayerInfoResponse message)
        {
            var player = new PlayerData
            {
                PlayerId = message.PlayerId,
                PlayerName = message.Name,
                Xp = message.Xp,
                Level = message.Level,
                CoopId = message.CoopId,
                PlayerProfilePictureId = message.ProfilePictureId,
                AcceptsCoopInvites = message.AcceptsCoopInvites
            };

            // Asks PlayerService for the own record when the answered id is the own id, and
            // otherwise for the record returned for false. The id check below copies levels only
            // from a record of the same player.
            PlayerData current = PlayerService.GetPlayerData(message.PlayerId == PlayerService.MyPlayerId);
            if (current != null && current.PlayerId == message.PlayerId)
            {
                // With no matching earlier record, both league levels keep their defaults in the
                // stored object.
                player.LeagueLevel = current.LeagueLevel;
                player.CollectionLeagueLevel = current.CollectionLeagueLevel;
            }

            PlayerService.SetPlayer(player);
        }

        public override void HandleLostRequest() { }

        /// <summary>
        /// Both callbacks default to null and are passed unchanged to the base constructor.
        /// </summary>
        public static void Send(long playerId, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new PlayerInfoServerAction(playerId, successCallback, failureCallback), false);
        }
    }
}
