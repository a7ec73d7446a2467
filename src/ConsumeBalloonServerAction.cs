/*
 * Network action that consumes the current balloon offer. When sent, it predicts the outcome by
 * deducting the level's cost from the inventory, and a rollback adds that cost back. A response
 * passes the returned balloon info to BalloonService.SetBalloon. An InvalidAction error suppresses
 * the general error dialog and resyncs the state through BalloonInfoServerAction.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class ConsumeBalloonServerAction : AServerAction<ConsumeBalloonRequest, ConsumeBalloonResponse>
	{
		private readonly long playerId;
		private readonly int balloonContentId;
		private readonly int balloonLevel;
		/// <summary>
		/// Sent as IncreaseReward; BalloonService sets it for DoubleFree offers when a double ad
		/// has been collected.
		/// </summary>
		private readonly bool hasDoubleAmount;
		
		/// <summary>
		/// Costs deducted by PredictClient, kept so that RollbackPrediction adds back exactly the
		/// same amounts.
		/// </summary>
		private ResourceChangeVO[] predictedCosts;
		
		private ConsumeBalloonServerAction(int balloonContentId, int balloonLevel, bool hasDoubleAmount)
		{
			playerId = PlayerService.MyPlayerId;
			this.balloonContentId = balloonContentId;
			this.balloonLevel = balloonLevel;
			this.hasDoubleAmount = hasDoubleAmount;
		}

		public override int CommandId => (int)CommandType.ConsumeBalloonRequest;

		protected override void PredictClient()
		{
			balloonOfferContentType balloonType =
				BalancingDataService.GetBalancingData<balloonOfferContentType>(balloonContentId);
			// Without balancing data or any levels, no cost is deducted.
			if (balloonType == null || balloonType.level.Length == 0) return;
			
			balloonOfferContentLevelType balloonLevel =
				balloonType.level[Mathf.Max(0, Mathf.Min(balloonType.level.Length, this.balloonLevel))-1];
			predictedCosts = ResourceChangeVOUtils.ConvertToResources(balloonLevel.cost);
			
			PlayerInventoryService.DecreaseValueRange(predictedCosts);
		}

		protected override void RollbackPrediction()
		{
			PlayerInventoryService.IncreaseValueRange(predictedCosts);
		}

		public override void HandleLostRequest()
		{
			// A lost request is resent as the same instance with the same content id, level and
			// flag.
			NetworkService.Request(this);
		}

		public override Google.Protobuf.IMessage CreateRequestMessage()
		{
			return new ConsumeBalloonRequest
			{
				BalloonContentId = balloonContentId,
				BalloonLevel = balloonLevel,
				PlayerId = playerId,
				IncreaseReward = hasDoubleAmount,
			};
		}

		protected override void HandleResponse(ConsumeBalloonResponse message)
		{
			var balloonInfo = message.Info;
			BalloonService.SetBalloon(balloonInfo.BalloonContentId, balloonInfo.BalloonLevel, balloonInfo.RemainingTime, balloonInfo.BalloonOfferBufferTime);
		}

		protected override void HandleError(ConsumeBalloonResponse message, StatusCode statusType)
		{
			// InvalidAction replaces the general error dialog with a fresh balloon info request.
			if (statusType == StatusCode.InvalidAction)
			{
				ShowGeneralErrorDialog = false;
				BalloonInfoServerAction.Send();
			}
		}

		public static void Send(int balloonContentId, int balloonLevel, bool hasDoubleAmount = false)
		{
			NetworkService.Request(new ConsumeBalloonServerAction(balloonContentId, balloonLevel, hasDoubleAmount));
		}
	}
}
