/*
 * Server action with command id 66 that fetches Facebook point info for a player. It stores the
 * cooldown timestamp for sending points and replaces the stored point data with one entry per
 * friend, carrying the friend id, player id, xp, name and point amount. Prediction, rollback,
 * errors and lost requests do nothing.
 */
using System.Collections.Generic;

using Google.Protobuf;

using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
	public class FacebookPointInfoServerAction : AServerAction<FacebookPointsInfoRequest, FacebookPointsInfoResponse> {
		private readonly long playerID;

		private FacebookPointInfoServerAction(long    playerID,
		                                      System.Action successCallback,
		                                      System.Action<StatusCode>
			                                      failureCallback) : base(successCallback, failureCallback) {
			this.playerID = playerID;
		}

		public override int CommandId { get { return 66; } }


		public override IMessage CreateRequestMessage() {
			return new FacebookPointsInfoRequest {
				PlayerId = this.playerID
			};
		}

		protected override void PredictClient() { }

		protected override void RollbackPrediction() { }

		protected override void HandleError(FacebookPointsInfoResponse message, StatusCode statusType) { }


		protected override void HandleResponse(FacebookPointsInfoResponse message) {
			FacebookService.SetPointSendCooldownTimestamp(message.CooldownTime);
			
			
			List<FriendServerData> pointReceivers = new List<FriendServerData>(message.Points.Count);
			foreach (FriendPointsParam t in message.Points) {
				// Unlike the friend info action, which passes 0, the amount here holds the points
				// for that friend.
				pointReceivers.Add(new FriendServerData(t.FriendId, t.PlayerId, t.Xp,
				                                                 t.Name, t.Amount));
			}

            FacebookService.SetServerPointData(pointReceivers.ToArray());
		}

		public override void HandleLostRequest() { }

		/// <summary>
		/// Callbacks default to null and are forwarded to the base action.
		/// </summary>
		public static void Send(long              playerID,
		                        System.Action successCallback = null,
		                        System.Action<StatusCode> failureCallback = null) {
			NetworkService.Request(new FacebookPointInfoServerAction(playerID, successCallback, failureCallback));
		}
	}
}
