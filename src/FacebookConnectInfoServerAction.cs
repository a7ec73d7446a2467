/*
 * Server action with command id 20 that sends the Facebook access token, the device id stored for
 * the last host and the player id, then reports the connected player to the caller. The response's
 * invite gifts become a pending gift in FacebookService. Several gifts are summed into one
 * multi-sender gift. A single gift first requests the sender's Facebook profile and is stored once
 * that data arrives through FacebookFriendReceived, with pendingPackage carrying the package in
 * between. The general error dialog is turned off and the request retries on reconnect.
 */
using System;
using System.Linq;

using Google.Protobuf;
using UnityEngine;

using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {
	public class FacebookConnectInfoServerAction : AServerAction<FacebookConnectInfoRequest,
		                                                       FacebookConnectInfoResponse> {
		private readonly string accessToken;
		private readonly string uuid;
		private readonly long playerId;

		/// <summary>
		/// Package kept between HandleResponse and OnSpecificFriendInfoReceived for the single-gift
		/// case; reset to null afterwards.
		/// </summary>
		private packageType pendingPackage;

		private readonly Action<ConnectedPlayerParam> onInfoReceivedCallback;

		private FacebookConnectInfoServerAction(string accessToken,
		                                        Action<ConnectedPlayerParam> onInfoReceived,
		                                        Action<StatusCode>
			                                        onFailure) : base(null, onFailure) {
			this.accessToken = accessToken;
			this.uuid = PlayerPrefs.GetString(AccountPlayerPrefsIds.GetKeyForUUID(NetworkModel.LastHost));
			this.playerId = PlayerService.MyPlayerId;
			this.onInfoReceivedCallback = onInfoReceived;

			this.ShowGeneralErrorDialog = false;
			this.RetryOnReconnect = true;
		}

		public override int CommandId { get { return 20; } }
		
		
		protected override void PredictClient() { }

		protected override void RollbackPrediction() { }

		public override IMessage CreateRequestMessage() {
			return new FacebookConnectInfoRequest {
				AccessToken = this.accessToken,
				DeviceId    = this.uuid,
				PlayerId    = this.playerId
			};
		}

		protected override void HandleResponse(FacebookConnectInfoResponse message) {
			this.onInfoReceivedCallback.Dispatch(message.ConnectedPlayer);

			if (message.InviteGift != null && message.InviteGift.Count > 0) {
				// A packageId of -1 means no gift has been read yet; the first gift's id becomes
				// the expected id for the rest.
				int packageId       = -1;
				int rewardAmount    = 0;
				packageType package = null;
				foreach (var facebookGiftParam in message.InviteGift) {
					if (packageId == -1) {
						packageId = facebookGiftParam.PackageId;
					} else if (packageId != facebookGiftParam.PackageId) {
						GGLog.LogError("The invite gifts have different package IDs! This is not expected! Expected ID: " +
						               packageId +
						               "; Received ID: " + facebookGiftParam.PackageId, LogMessageType.Facebook);
					}

					// The package is looked up once, from the first id; gifts with a different id
					// are logged but still counted with this package's reward.
					if (package == null) {
						package = BalancingDataService.GetBalancingData<packageType>(packageId);
					}

					// Each gift adds the package's first resource reward, so three gifts with an
					// amount of 10 give 30.
					rewardAmount += package.resourceReward[0].amount;
				}

				// Several gifts need no sender profile and are stored at once as a multi-sender
				// gift that is not an invitation.
				if (message.InviteGift.Count > 1) {
					FacebookService.SetPendingGift(new FacebookGiftData(rewardAmount, message.InviteGift.Count, packageId,
					                                                    true, false));
				} else {
					// The handler is attached before the friend data is requested and detaches
					// itself on its first call.
					FacebookService.FacebookFriendReceived += this.OnSpecificFriendInfoReceived;
					this.pendingPackage =  package;
					FacebookService.GetSpecificFriendData(message.InviteGift[0].FacebookId);
				}
			}
		}

		private void OnSpecificFriendInfoReceived(FriendFacebookData friendData) {
			FacebookService.FacebookFriendReceived -= this.OnSpecificFriendInfoReceived;
			// Single-sender gift: reward from the package's first resource reward, package count
			// 1, not marked as invited.
			FacebookService.SetPendingGift(new FacebookGiftData(friendData.ProfilePicUrl, friendData.Name, this.pendingPackage.resourceReward[0].amount,
			                                                    1, this.pendingPackage.id, friendData.Id, false));

			this.pendingPackage = null;
		}

		protected override void HandleError(FacebookConnectInfoResponse message, StatusCode statusType) { }

		public override void HandleLostRequest() { }

		public static void Send(string accessToken,
		                        Action<ConnectedPlayerParam> onInfoReceived,
		                        Action<StatusCode> onFailure) {
			NetworkService.Request(new FacebookConnectInfoServerAction(accessToken, onInfoReceived, onFailure));
		}
	}
}
