/*
 * Server action with command id 22 that sends Facebook friend ids to the server and stores the
 * returned player data for them in FacebookService. Up to 50 ids go out as one request, and its
 * result replaces the stored friend data. Larger lists go through a static queue. Each response
 * appends its friends and sends the next chunk of 50 until no ids remain, then the queue resets.
 * An error also resets the queue and ends the chain. The queue state is shared by all instances.
 */
using System;
using System.Collections.Generic;

using Google.Protobuf;

using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
	public class FacebookFriendInfoServerAction : AServerAction<FacebookFriendInfoRequest, FacebookFriendInfoResponse> {
		/// <summary>
		/// Maximum ids per request; for example, 120 ids are sent as chunks of 50, 50 and 20.
		/// </summary>
		private const int friendIdListChunkSize = 50;
		private readonly string[] friendIdStrings;
		private readonly long playerId;

		/// <summary>
		/// Static queue state shared by every instance; starting a new queue resets any running
		/// one.
		/// </summary>
		private static bool isQueueActive;
		private static string[] queuedFriendIds;
		private static int currentIteration;

		private static Action cachedSuccessCallback;
		private static Action<StatusCode> cachedFailCallback;

		private FacebookFriendInfoServerAction(string[] friendIdStrings,
		                                       Action successCallback,
		                                       Action<StatusCode> failureCallback) : base(successCallback, failureCallback) {
			this.friendIdStrings = friendIdStrings;
			this.playerId        = PlayerService.MyPlayerId;
		}

		public override int CommandId { get { return 22; } }


		protected override void PredictClient() { }

		protected override void RollbackPrediction() { }

		public override IMessage CreateRequestMessage() {
			return new FacebookFriendInfoRequest {
				FriendId = {friendIdStrings},
				PlayerId = this.playerId
			};
		}

		protected override void HandleResponse(FacebookFriendInfoResponse message) {
			List<FriendServerData> friends = new List<FriendServerData>(message.Friend.Count);
			foreach (FacebookFriendParam facebookFriendParam in message.Friend) {
				// Friend info carries no point amount, so 0 is passed for it.
				friends.Add(new FriendServerData(facebookFriendParam.FacebookId, facebookFriendParam.PlayerId,
				                                          facebookFriendParam.Xp, facebookFriendParam.Name, 0));
			}

			// Chunked responses append so earlier chunks are kept, then trigger the next chunk; a
			// single request replaces the data instead.
			if (isQueueActive) {
				FacebookService.AddServerFriendData(friends.ToArray());

				ProcessQueue();
			} else {
				FacebookService.SetServerFriendData(friends.ToArray());
			}
		}

		protected override void HandleError(FacebookFriendInfoResponse message, StatusCode statusType) {
			ResetQueue();
		}

		public override void HandleLostRequest() { }

		private static void QueueRequests(string[] facebookFriendIds,
			Action successCallback = null, Action<StatusCode> failureCallback = null) {
			ResetQueue();
			queuedFriendIds = facebookFriendIds;
			cachedSuccessCallback = successCallback;
			cachedFailCallback = failureCallback;

			isQueueActive = true;

			ProcessQueue();
		}

		private static void ProcessQueue() {
			if (!isQueueActive) {
				return;
			}

			// More ids remain while chunk index times 50 is below the list length; with 120 ids,
			// index 3 gives 150, so the queue ends.
			bool unsentIdsLeft = queuedFriendIds.Length > currentIteration * friendIdListChunkSize;
			if (unsentIdsLeft) {
				// The chunk length is the smaller of 50 and what is left, for example 20 for the
				// third chunk of 120.
				string[] facebookFriendIds = queuedFriendIds.CreateSubArray(currentIteration * friendIdListChunkSize,
				                                                            Math.Min(friendIdListChunkSize, queuedFriendIds.Length - friendIdListChunkSize * currentIteration));

				NetworkService.Request(new FacebookFriendInfoServerAction(facebookFriendIds, cachedSuccessCallback,
				                                                          cachedFailCallback));

				// The index advances right after sending, so the next response asks for the
				// following chunk.
				currentIteration++;
			} else {
				ResetQueue();
			}
		}

		public static void Send(string[] facebookFriendIds, Action successCallback = null, Action<StatusCode> failureCallback = null) {
			// Cleared first so both the appending queue and the single request start from empty
			// data.
			FacebookService.ResetServerFriendData();
			if (facebookFriendIds.Length > friendIdListChunkSize) {
				QueueRequests(facebookFriendIds);
			} else {
				NetworkService.Request(new FacebookFriendInfoServerAction(facebookFriendIds, successCallback, failureCallback));
			}
		}

		private static void ResetQueue() {
			// Only an active queue is cleared; otherwise the call does nothing.
			if (isQueueActive) {
				queuedFriendIds = null;
				currentIteration = 0;
				cachedFailCallback = null;
				cachedSuccessCallback = null;
				isQueueActive = false;
			}
		}
	}
}
