/*
 * Server command 72 that fetches all of a player's subscriptions and replaces the client's
 * subscription state. Send queues the request with optional callbacks, and the request is set to
 * retry on reconnect. The response updates each subscription's buffs, turns remaining seconds into
 * end times on the startup clock, and stores the trial-disabled ids and the subscription list.
 */
namespace PELSALIA.AoK
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using PELSALIA.AoK.Generated.Protobuf;
	using Google.Protobuf;

	public class SubscriptionInfoServerAction : AServerAction<SubscriptionInfoRequest, SubscriptionInfoResponse>
	{
		private readonly long playerId;

		public override int CommandId
		{
			get { return 72; }
		}

		/// <summary>
		/// The constructor is private, so requests are created only through Send.
		/// </summary>
		private SubscriptionInfoServerAction(long playerId, Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback)
		{
			this.playerId = playerId;
			RetryOnReconnect = true;
		}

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
			return new SubscriptionInfoRequest
			{
				PlayerId = playerId
			};
		}

		protected override void HandleResponse(SubscriptionInfoResponse message)
		{
			var subscriptionDataList = new List<SubscriptionData>(message.Subscriptions.Count);
			for (var i = 0; i < message.Subscriptions.Count; i++)
			{
				var subscription = message.Subscriptions[i];
				
				// Removals come before additions, in the same order the change handler uses.
				BuffService.RemoveBuffs(subscription.RemoveBuffs);
				BuffService.UpdateWithServerData(subscription.AddBuffs, BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);

				subscriptionDataList.Add(new SubscriptionData
				{
					TypeId = subscription.TypeId,
					OrderId = subscription.OrderId,
					EndTimeStamp =  TimeUtil.RealTimeSinceStartup + subscription.RemainingSeconds,
					LastUpdateEvent = subscription.LastUpdate,
					SubscriptionStage = subscription.Level
				});
			}
			
			// Ids with trials disabled are stored as bought subscription ids before the
			// subscription data itself is set.
			SubscriptionsService.SetBoughtSubscriptionIds(new List<int>(message.TrialDisabledSubscriptionId).ToArray());
			SubscriptionsService.SetSubcriptionDatas(subscriptionDataList.ToArray());
		}

		protected override void HandleError(SubscriptionInfoResponse message, StatusCode statusType)
		{
		}

		public static void Send(long playerId, Action successCallback = null, Action<StatusCode> failureCallback = null)
		{
			NetworkService.Request(new SubscriptionInfoServerAction(playerId, successCallback, failureCallback), false);
		}
	}
}
