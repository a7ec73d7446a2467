/*
 * Asks the server for the local player's purchase point total and writes it into the active
 * PurchasePoints event; Send is the only way to create the action.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class PurchasePointInfoServerAction : AServerAction<PurchasePointInfoRequest, PurchasePointInfoResponse>
    {
        private PurchasePointInfoServerAction(Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback) { } 

		public override int CommandId => 437;

		public override IMessage CreateRequestMessage() {
			return new PurchasePointInfoRequest() {
				PlayerId = PlayerService.MyPlayerId,
			};
		}

		protected override void PredictClient() {
		}

		protected override void RollbackPrediction() {
		}

		protected override void HandleError(PurchasePointInfoResponse message, StatusCode statusType) {
		}

		/// <summary>
		/// With no active PurchasePoints event the received total is dropped.
		/// </summary>
		protected override void HandleResponse(PurchasePointInfoResponse message) {
			PurchasePointEventData currentEvent = PurchasePointEventService.GetCurrentPurchasePointEvent(Generated.Balancing.FarmEventsType.PurchasePoints);
			if (currentEvent != null) {
				PurchasePointEventService.UpdatePoints(currentEvent.Id, message.Points);
			}
		}

		public override void HandleLostRequest() {
		}

		public static void Send(Action successCallback = null, Action<StatusCode> failureCallback = null) {
			NetworkService.Request(new PurchasePointInfoServerAction(successCallback, failureCallback));
		}
    }
}
