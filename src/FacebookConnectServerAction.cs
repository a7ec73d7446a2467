/*
 * Server action with command id 21 that asks the server to connect a Facebook account to a player.
 * It sends the access token, the device and tracking ids stored for the last host, the own player
 * id, the id to connect and an inviter Facebook id. On success the connected player id is stored
 * in FacebookService. If the response carries an invite gift, the sender's profile is requested
 * and the gift becomes a pending gift once FacebookFriendReceived delivers it. Failures are logged
 * as warnings, and the request retries on reconnect.
 */
using System;

using Google.Protobuf;
using UnityEngine;

using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {
	public class FacebookConnectServerAction : AServerAction<FacebookConnectRequest, FacebookConnectResponse> {
		private readonly string accessToken;
		private readonly string uuid;
		private readonly long playerId;
		private readonly long playerIdToConnect;
		private readonly string trackingId;
		private readonly string inviterFacebookId;

		/// <summary>
		/// Gift held between HandleResponse and OnFriendReceived so the handler knows which package
		/// to look up.
		/// </summary>
		private FacebookGiftParam currentGift;

		private FacebookConnectServerAction(string        accessToken, long playerIdToConnect,
		                                    Action        successCallback,
		                                    Action<StatusCode>
			                                    failureCallback, string inviterFacebookId = null) : base(successCallback, failureCallback) {
			this.accessToken = accessToken;
			this.uuid = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForUUID(NetworkModel.LastHost));
			this.trackingId = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForTrackingId(NetworkModel.LastHost));
			this.playerId = PlayerService.MyPlayerId;
			this.playerIdToConnect = playerIdToConnect;
			this.RetryOnReconnect = true;
			this.inviterFacebookId = inviterFacebookId;
		}

		public override int CommandId { get { return 21; } }


		protected override void PredictClient() { }

		protected override void RollbackPrediction() { }

		public override IMessage CreateRequestMessage() {
			return new FacebookConnectRequest {
				AccessToken       = this.accessToken,
				DeviceId          = this.uuid,
				PlayerId          = this.playerId,
				PlayerIdToConnect = this.playerIdToConnect,
				TrackingId        = this.trackingId,
				InviterFacebookId = this.inviterFacebookId
			};
		}

		protected override void HandleResponse(FacebookConnectResponse message) {
			FacebookService.SetConnectedPlayerId(message.ConnectedPlayerId);
			if (message.InviteGift != null) {
				// Subscribed before the request and removed in the handler's first call, so each
				// response handles exactly one friend event.
				FacebookService.FacebookFriendReceived += this.OnFriendReceived;
				this.currentGift =  message.InviteGift;
				FacebookService.GetSpecificFriendData(message.InviteGift.FacebookId);
			}
		}

		private void OnFriendReceived(FriendFacebookData friendData) {
			FacebookService.FacebookFriendReceived -= this.OnFriendReceived;
			// Package data comes from balancing using the gift's package id, not from the
			// response.
			packageType package = BalancingDataService.GetBalancingData<packageType>(this.currentGift.PackageId);
			// Only the first resource reward is used; a package with more than one is logged as
			// unexpected.
			if (package.resourceReward.Length > 1) {
				GGLog.LogError("The facebook gift somehow has multiple resource rewards! This is not expected!", LogMessageType.Facebook);
			}
			// The gift is marked as invited, unlike the single gift built from connect info, which
			// passes false.
			FacebookService.SetPendingGift(new FacebookGiftData(friendData.ProfilePicUrl, friendData.Name, package.resourceReward[0].amount,
			                                                    1, package.id, friendData.Id, true));
		}

		protected override void HandleError(FacebookConnectResponse message, StatusCode statusType) {
			// Failures are logged as a warning with the status code; no retry or state change
			// happens here.
			GGLog.LogWarning(new AccountLogVO(3006, "Facebook connect on server failed: " + statusType), LogMessageType.Facebook);
		}

		public override void HandleLostRequest() { }

		public static void Send(string        accessToken, long                     playerIdToConnect,
		                        Action        successCallback,
		                        Action<StatusCode> failureCallback, string inviterFacebookId = "") {
			NetworkService.Request(new FacebookConnectServerAction(accessToken, playerIdToConnect, 
			                                                       successCallback, failureCallback, inviterFacebookId));
		}
	}
}
