/*
 * Server command 301 that sends a store receipt for verification, along with the offer's name id
 * and characteristic id. A response code of zero counts as success: the shift level is queried
 * again, and if it differs from the level in use before, the offer characteristics are fetched
 * again. Every handled response, and every error with a non-zero code, is reported to
 * FarmPaymentService. The general error dialog is turned off for these requests.
 */
namespace PELSALIA.AoK
{
	using Google.Protobuf;
	using PELSALIA.AoK.Generated.Protobuf;

	public class VerifyPaymentReceiptServerAction : AServerAction<VerifyPaymentReceiptRequest, VerifyPaymentReceiptResponse>
	{
		private readonly ulong playerId;
		private readonly string paymentProvider;
		private readonly string receipt;
		private readonly int characteristicId;
		private readonly string offerId;

		public VerifyPaymentReceiptServerAction()
		{ }

		private VerifyPaymentReceiptServerAction(ulong playerId, string paymentProvider, string receipt, int characteristicId, string offerId)
		{
			this.playerId = playerId;
			this.paymentProvider = paymentProvider;
			this.receipt = receipt;
			this.characteristicId = characteristicId;
			this.offerId = offerId;

			ShowGeneralErrorDialog = false;
		}

		public override int CommandId
		{
			get { return 301; }
		}

		public override IMessage CreateRequestMessage()
		{
			// The signed characteristic id is cast to uint for the request field.
			return new VerifyPaymentReceiptRequest
			{
				PlayerId = playerId,
				PaymentProvider = paymentProvider,
				Receipt = receipt,
				PurchaseOfferNameId = offerId,
				PurchaseOfferCharacteristicId = (uint)characteristicId
			};
		}

		protected override void PredictClient()
		{

		}

		protected override void RollbackPrediction()
		{

		}

		protected override void HandleError(VerifyPaymentReceiptResponse message, StatusCode statusType)
		{
			GGLog.LogWarning($"Error in VerifyPaymentReceiptServerAction, GameServerStatusCode: {statusType}, ShopResponseCode: {message.ResponseCode}, PHPResponse: {message.PhpResponse}", LogMessageType.Payment);
			// Errors with response code 0 are only logged, so FarmPaymentService hears about an
			// error only when the shop returned a code.
			if (message.ResponseCode != 0)
			{
				FarmPaymentService.NotifyAboutVerifyPaymentReceiptResponse(message.ResponseCode, message.PhpResponse);
			}
			HandleVPPError();
		}

		protected override void HandleResponse(VerifyPaymentReceiptResponse message)
		{
			if (message.ResponseCode != 0)
			{
				GGLog.LogWarning(string.Format("Error in VerifyPaymentReceiptServer Action ShopResponseCode: {0}, PHPResponse: {1}", message.ResponseCode, message.PhpResponse), LogMessageType.Payment);
				HandleVPPError();
			}
			else
			{
				// The level is read before the query, so the callback can compare it with the
				// level after the server update.
				int usedShiftLevel = FarmPaymentService.ShiftLevel;
				ShiftLevelInfoServerCommand.Send(() => OnShiftLevelInfoUpdated(usedShiftLevel), null);
			}
			// Runs on both branches; on success it runs after the shift level query has been
			// started.
			FarmPaymentService.NotifyAboutVerifyPaymentReceiptResponse(message.ResponseCode, message.PhpResponse);
		}

		private static void OnShiftLevelInfoUpdated(int usedShiftLevel)
		{
			if (FarmPaymentService.ShiftLevel != usedShiftLevel)
			{
				OfferCharacteristicsServerAction.Send(PlayerService.MyPlayerId, null, null);
			}
		}

		public static void Send(ulong playerId, string paymentProvider, string receipt, int characteristicId, string offerId)
		{
			NetworkService.Request(new VerifyPaymentReceiptServerAction(playerId, paymentProvider, receipt, characteristicId, offerId), false);
		}

		private static void HandleVPPError()
		{
			GGLog.LogWarning("Handling VPP error", LogMessageType.Payment);
		}

		public override void HandleLostRequest()
		{
		}
	}
}
