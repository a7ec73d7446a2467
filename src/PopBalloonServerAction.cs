/*
 * Network action that pops the idle balloon, telling the server whether an ad video is ready, and
 * forwards the returned balloon state to BalloonService.SetBalloon. Success and failure callbacks
 * go to the base class; BalloonService uses them to clear its pending flag and open the offer
 * dialog.
 */
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public class PopBalloonServerAction : AServerAction<PopBalloonRequest, PopBalloonResponse>
	{
		private readonly long playerId;

		/// <summary>
		/// The callbacks are handed to the base constructor, and the player id is captured here.
		/// </summary>
		private PopBalloonServerAction(System.Action successCallback,
			System.Action<StatusCode> failureCallback) : base(
			successCallback, failureCallback)
		{
			playerId = PlayerService.MyPlayerId;
		}

		public override int CommandId => (int)CommandType.PopBalloonRequest;

		protected override void PredictClient()
		{
			
		}

		protected override void RollbackPrediction()
		{
			
		}

		public override void HandleLostRequest()
		{
			NetworkService.Request(this);
		}

		public override Google.Protobuf.IMessage CreateRequestMessage()
		{
			// Ad readiness is sampled when the message is built, not when the action is
			// constructed.
			return new PopBalloonRequest
			{
				PlayerId = playerId,
				AdAvailable = AdvertisementService.IsVideoReadyToShow(),
			};
		}

		protected override void HandleResponse(PopBalloonResponse message)
		{
			var balloonInfo = message.Info;
			BalloonService.SetBalloon(balloonInfo.BalloonContentId, balloonInfo.BalloonLevel, balloonInfo.RemainingTime, balloonInfo.BalloonOfferBufferTime);
		}

		protected override void HandleError(PopBalloonResponse message, StatusCode statusType)
		{
			// InvalidAction hides the general error dialog and resyncs the balloon state.
			if (statusType == StatusCode.InvalidAction)
			{
				ShowGeneralErrorDialog = false;
				BalloonInfoServerAction.Send();
			}
		}

		public static void Send(System.Action successCallback, System.Action<StatusCode> failureCallback)
		{
			NetworkService.Request(new PopBalloonServerAction(successCallback, failureCallback));
		}
	}
}
