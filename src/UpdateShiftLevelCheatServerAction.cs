/*
 * Server command 509 that sets the player's shift level and its remaining seconds. On a response
 * it applies the values the server returned and then requests the offer characteristics again for
 * the same player.
 */
namespace PELSALIA.AoK
{
	using Google.Protobuf;
	using PELSALIA.AoK.Generated.Protobuf;

	public class UpdateShiftLevelCheatServerAction : AServerAction<UpdateShiftLevelCheatRequest, UpdateShiftLevelCheatResponse>
	{
		private readonly long playerId;
		private readonly int shiftLevel;
		private readonly int remainingSeconds;

		public override int CommandId
		{
			get { return 509; }
		}

		private UpdateShiftLevelCheatServerAction(int shiftLevel, int remainingSeconds)
		{
			// The player id is captured when the action is created, not when it is sent.
			playerId = PlayerService.MyPlayerId;
			this.shiftLevel = shiftLevel;
			this.remainingSeconds = remainingSeconds;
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
			return new UpdateShiftLevelCheatRequest
			{
				PlayerId = playerId,
				ShiftLevel = shiftLevel,
				RemainingSeconds = remainingSeconds
			};
		}

		protected override void HandleResponse(UpdateShiftLevelCheatResponse message)
		{
			// The level and time applied here come from the response, not from the values that
			// were requested.
			FarmPaymentService.SetShiftLevel(message.ShiftLevel, message.RemainingSeconds);
			OfferCharacteristicsServerAction.Send(playerId, null, null);
		}

		protected override void HandleError(UpdateShiftLevelCheatResponse message, StatusCode statusType)
		{
		}

		public static void Send(int shiftLevel, int remainingSeconds)
		{
			NetworkService.Request(new UpdateShiftLevelCheatServerAction(shiftLevel, remainingSeconds), false);
		}
	}
}
