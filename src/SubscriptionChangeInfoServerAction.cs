/*
 * Server command 71 that applies changes to the player's subscriptions. For each changed entry it
 * updates that entry's buffs and builds client-side subscription data, then passes the whole batch
 * to SubscriptionsService. It builds no request message of its own, and errors are ignored.
 */
namespace PELSALIA.AoK
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Google.Protobuf;
	using PELSALIA.AoK.Generated.Protobuf;

	public class SubscriptionChangeInfoServerAction : AServerAction<SubscriptionInfoRequest, SubscriptionChangeInfoResponse>
	{
		public SubscriptionChangeInfoServerAction()
		{
		}

		public override int CommandId
		{
			get { return 71; }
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
			return null;
		}

		protected override void HandleResponse(SubscriptionChangeInfoResponse message)
		{
			var subscriptionDatas = new List<SubscriptionData>(message.ChangedSubscription.Count);
			for (var i = 0; i < message.ChangedSubscription.Count; i++)
			{
				var subscription = message.ChangedSubscription[i];

				// For each subscription, buff removals are applied before additions.
				BuffService.RemoveBuffs(subscription.RemoveBuffs);
				BuffService.UpdateWithServerData(subscription.AddBuffs, BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);

				// Remaining seconds become an end time on the local startup clock; for example,
				// 3600 remaining at 120 seconds since startup gives 3720.
				subscriptionDatas.Add(new SubscriptionData
				{
					TypeId = subscription.TypeId,
					OrderId = subscription.OrderId,
					EndTimeStamp = TimeUtil.RealTimeSinceStartup + subscription.RemainingSeconds,
					LastUpdateEvent = subscription.LastUpdate,
					SubscriptionStage = subscription.Level
				});
			}

			SubscriptionsService.ChangeSubscriptionData(subscriptionDatas.ToArray());
		}

		protected override void HandleError(SubscriptionChangeInfoResponse message, StatusCode statusType)
		{

		}
	}
}
