/*
 * Wraps one player-preferences request to the server, carrying the player ID, entries to add or
 * replace, and keys to remove. With both lists empty it only asks for the stored data. The
 * response's key/value set replaces the local store through PlayerPreferencesStorageService, but
 * only when the request was made for the player who is still the local one. This class does no
 * client prediction, rollback, lost-request handling or error handling; the success and failure
 * callbacks are handed to the base class.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class PlayerPreferencesStorageServerAction : AServerAction<PlayerPreferencesStorageRequest, PlayerPreferencesStorageResponse>
    {
        private readonly long playerId;

        private readonly IReadOnlyList<PlayerPreferencesParam> dataToAddOrReplace;
        private readonly IReadOnlyList<PlayerPreferencesKeyParam> keysToRemove;

        /// <summary>
        /// Private, so requests are built only through the Send methods; null lists become empty
        /// arrays so that CreateRequestMessage can always add them.
        /// </summary>
        private PlayerPreferencesStorageServerAction(
            long playerId, 
            IReadOnlyList<PlayerPreferencesParam> dataToAddOrReplace, 
            IReadOnlyList<PlayerPreferencesKeyParam> keysToRemove,
            Action onSuccessCallback, Action<StatusCode> onFailureCallback) 
            : base(onSuccessCallback, onFailureCallback)
        {
            this.playerId = playerId;
            this.dataToAddOrReplace = dataToAddOrReplace ?? new PlayerPreferencesParam[0];
            this.keysToRemove = keysToRemove ?? new PlayerPreferencesKeyParam[0];
        }

        public override int CommandId => 42;

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        public override void HandleLostRequest()
        { }

        /// <summary>
        /// The collection initializers add every element of each list to the message's repeated
        /// fields; empty lists leave those fields empty.
        /// </summary>
        public override IMessage CreateRequestMessage()
        {
            return new PlayerPreferencesStorageRequest()
            {
                PlayerId =              playerId, 
                KeyValuesAddOrReplace = { dataToAddOrReplace },
                KeysToRemove =          { keysToRemove }
            };
        }

        protected override void HandleResponse(PlayerPreferencesStorageResponse message)
        {
            // A reply for a player who is no longer the local one is dropped so it cannot
            // overwrite the new player's store.
            if (playerId != PlayerService.MyPlayerId)
                return;
            
            PlayerPreferencesStorageService.UpdateStorageData(message.KeyValues);
        }

        protected override void HandleError(PlayerPreferencesStorageResponse message, StatusCode statusType)
        {

        }

        /// <summary>
        /// The client only want's to retrieve existing data
        /// </summary>
        public static void Send(Action onSuccessCallback = null, Action<StatusCode> onFailureCallback = null)
        {
            // Both lists are null and become empty in the constructor, so this request carries no
            // changes.
            NetworkService.Request(
                new PlayerPreferencesStorageServerAction(PlayerService.MyPlayerId, null, null, 
                    onSuccessCallback, onFailureCallback));
        }

        /// <summary>
        /// Sends the given additions and removals to the server. Only data from the requested player is returned.
        /// </summary>
        public static void Send(IReadOnlyList<PlayerPreferencesParam> dataToAddOrReplace, IReadOnlyList<PlayerPreferencesKeyParam> keysToRemove, Action onSuccessCallback = null, Action<StatusCode> onFailureCallback = null)
        {
            // Always uses the current local player ID; either list may be null and is then sent
            // empty.
            NetworkService.Request(
                new PlayerPreferencesStorageServerAction(PlayerService.MyPlayerId, dataToAddOrReplace, keysToRemove, 
                    onSuccessCallback, onFailureCallback));
        }
    }
}
