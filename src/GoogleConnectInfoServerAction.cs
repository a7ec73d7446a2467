/*
 * Sends command 23 carrying a Google access token, this device's stored id and the local player
 * id, and passes the connected player from the reply to a caller-supplied callback. Send builds
 * the action and hands it to NetworkService.Request. CreateRequestMessage fills the request only
 * from values captured in the constructor, and HandleResponse forwards message.ConnectedPlayer.
 * The prediction, rollback and lost-request hooks are empty.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class GoogleConnectInfoServerAction : AServerAction<GoogleConnectInfoRequest, GoogleConnectInfoResponse>
    {
        public override int CommandId => kCommandId;

        private const int kCommandId = 23;
        private readonly string authToken;
        private readonly string deviceId;
        private readonly long playerId;

        private readonly Action<ConnectedPlayerParam> onInfoReceivedCallback;

        /// <summary>
        /// The base receives null as its success callback, so a successful reply reaches the caller
        /// only through onInfoReceived. deviceId and playerId are read once here, so a later change
        /// to NetworkModel.LastHost or PlayerService.MyPlayerId does not alter an action that has
        /// already been built.
        /// </summary>
        public GoogleConnectInfoServerAction(string authToken, Action<ConnectedPlayerParam> onInfoReceived, Action<StatusCode> onFailure) : base(null, onFailure)
        {
            this.authToken = authToken;
            deviceId = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForUUID(NetworkModel.LastHost));
            playerId = PlayerService.MyPlayerId;
            onInfoReceivedCallback = onInfoReceived;
            
            // Unlike GoogleConnectServerAction, this action also turns ShowGeneralErrorDialog off.
            // Both actions set RetryOnReconnect.
            ShowGeneralErrorDialog = false;
            RetryOnReconnect = true;
        }
        
        /// <summary>
        /// Left empty because this action changes no local state before the reply, so there is
        /// nothing to predict or undo.
        /// </summary>
        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }
        
        public override void HandleLostRequest()
        {
        }

        public override IMessage CreateRequestMessage()
        {
            return new GoogleConnectInfoRequest
            {
                AccessToken = authToken,
                DeviceId = deviceId,
                PlayerId = playerId
            };
        }

        protected override void HandleResponse(GoogleConnectInfoResponse message)
        {
            // Only the ConnectedPlayer field of the reply is passed on. This class stores nothing
            // from the response.
            onInfoReceivedCallback.Dispatch(message.ConnectedPlayer);
        }

        /// <summary>
        /// Nothing is done here. The only failure path this class supplies is the onFailure
        /// callback it passed to the base constructor.
        /// </summary>
        protected override void HandleError(GoogleConnectInfoResponse message, StatusCode statusType)
        {
        }

        public static void Send(string authToken, Action<ConnectedPlayerParam> onInfoReceived, Action<StatusCode> onFailure)
        {
            // Passes false as the second argument of NetworkService.Request.
            NetworkService.Request(new GoogleConnectInfoServerAction(authToken, onInfoReceived, onFailure), false);
        }
    }
}
