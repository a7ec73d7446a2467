/*
 * Sends command 24 carrying an access token, this device's stored id and tracking id, the local
 * player id and a second id, playerIdToConnect. On reply, it records message.ConnectedPlayerId
 * through GooglePlayGamesService.SetConnectedPlayerId. The constructor is private, so Send is the
 * only way to create and dispatch the action. CreateRequestMessage uses only fields captured at
 * construction.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class GoogleConnectServerAction : AServerAction<GoogleConnectRequest, GoogleConnectResponse>
    {
        public override int CommandId => kCommandId;

        private const int kCommandId = 24;
        private readonly string authToken;
        private readonly string deviceId;
        private readonly long playerId;
        private readonly long playerIdToConnect;
        private readonly string trackingId;

        /// <summary>
        /// successCallback goes to the base, unlike the info action, which passes null. deviceId
        /// and trackingId are both read from PlayerPrefs using keys derived from
        /// NetworkModel.LastHost, and all values are fixed at this point.
        /// </summary>
        private GoogleConnectServerAction(string authToken, long playerIdToConnect, 
            Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback)
        {
            this.authToken = authToken;
            this.playerIdToConnect = playerIdToConnect;
            deviceId = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForUUID(NetworkModel.LastHost));
            trackingId = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForTrackingId(NetworkModel.LastHost));
            playerId = PlayerService.MyPlayerId;
            // Only RetryOnReconnect is set here. ShowGeneralErrorDialog keeps whatever value the
            // base gives it, whereas GoogleConnectInfoServerAction sets it to false.
            RetryOnReconnect = true;
        }
        
        /// <summary>
        /// Empty because no local state changes before the reply.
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
            return new GoogleConnectRequest
            {
                AccessToken = authToken,
                DeviceId = deviceId,
                PlayerId = playerId,
                PlayerIdToConnect = playerIdToConnect,
                TrackingId = trackingId
            };
        }

        protected override void HandleResponse(GoogleConnectResponse message)
        {
            // This records the id returned by the server, not playerIdToConnect from the request.
            GooglePlayGamesService.SetConnectedPlayerId(message.ConnectedPlayerId);
        }

        /// <summary>
        /// Nothing is done here. The failure callback was handed to the base constructor.
        /// </summary>
        protected override void HandleError(GoogleConnectResponse message, StatusCode statusType)
        {
        }

        /// <summary>
        /// The accessToken parameter is stored in the authToken field and sent as the request's
        /// AccessToken.
        /// </summary>
        public static void Send(string accessToken, long playerIdToConnect , Action successCallback, Action<StatusCode> failureCallback)
        {
            NetworkService.Request(new GoogleConnectServerAction(accessToken, playerIdToConnect, successCallback, failureCallback), false);
        }
    }
}
