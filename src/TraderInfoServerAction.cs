/*
 * Network action that requests trader info for the local player and turns the response into trader
 * event packages for the trader event service. Instances are created only through the static Send,
 * which queues a request with the network service and no callbacks. The prediction, rollback,
 * error and lost-request hooks do nothing.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public class TraderInfoServerAction : AServerAction<TraderInfoRequest, TraderInfoResponse>
	{
		private TraderInfoServerAction(Action successCallback, Action<StatusCode> failureCallback)
		: base(successCallback, failureCallback)
		{
		}

		public override int CommandId
		{
			get { return (int) Command.TraderInfo; }
		}

		public override Google.Protobuf.IMessage CreateRequestMessage()
		{
			return new TraderInfoRequest()
			{
				PlayerId = PlayerService.MyPlayerId
			};
		}

		protected override void PredictClient()
		{
		}

		protected override void RollbackPrediction()
		{
		}

		protected override void HandleError(TraderInfoResponse message, StatusCode statusType)
		{
		}

		protected override void HandleResponse(TraderInfoResponse message)
		{
			// One package is built per trade entry, in response order.
			int tradeCount = message.Trade.Count;
			TraderEventPackage[] traderEvents = new TraderEventPackage[tradeCount];

			for (int i = 0; i < tradeCount; i++)
			{
				traderEvents[i] = TraderEventBuilder.Build(message.Trade[i]);
			}

			TraderEventPackage finalReward;

			// Only the first reward entry is used. For example, a response with 3 trades and 2
			// rewards yields 3 packages plus the reward built from index 0. When there is no
			// reward, an error is logged and an empty package is passed instead.
			if (message.Reward != null && message.Reward.Count > 0)
			{
				finalReward = TraderEventBuilder.Build(message.Reward[0]);
			}
			else
			{
				GGLog.LogError("No final reward is set for the trader.", LogMessageType.Trader);
				finalReward = new TraderEventPackage();
			}

			TraderEventService.SetTraderInfo(traderEvents, finalReward);
		}

		public override void HandleLostRequest()
		{
		}

		public static void Send()
		{
			Send(null, null);
		}

		private static void Send(Action successCallback, Action<StatusCode> failureCallback)
		{
			NetworkService.Request(new TraderInfoServerAction(successCallback, failureCallback), false);
		}
	}
}
