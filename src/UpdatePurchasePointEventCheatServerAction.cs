using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    #if !PRODUCTION_BUILD
    
    public class UpdatePurchasePointEventCheatServerAction : AServerAction<UpdatePurchasePointCheatRequest, UpdatePurchasePointCheatResponse> {
        private readonly long playerId;
        private readonly int points;

        private UpdatePurchasePointEventCheatServerAction(long playerId, int points, Action successCallback = null, Action<StatusCode> failureCallback = null) : base(successCallback, failureCallback) {
            this.playerId = playerId;
            this.points = points;
        }
        
        public override int CommandId => 525;

        public override IMessage CreateRequestMessage() {
            return new UpdatePurchasePointCheatRequest() {
                PlayerId = playerId,
                Points = points
            };
        }

        protected override void PredictClient() {
        }

        protected override void RollbackPrediction() {
        }

        protected override void HandleError(UpdatePurchasePointCheatResponse message, StatusCode statusType) {

        }

        protected override void HandleResponse(UpdatePurchasePointCheatResponse message) {
            PurchasePointEventData currentEvent = PurchasePointEventService.GetCurrentPurchasePointEvent(Generated.Balancing.FarmEventsType.PurchasePoints);
            if (currentEvent != null) {
                PurchasePointEventService.UpdatePoints(currentEvent.Id, points);
            }
        }

        public override void HandleLostRequest() {
        }

        public static void Send(long playerId, int points, Action successCallback = null, Action<StatusCode> failureCallback = null) {
            NetworkService.Request(new UpdatePurchasePointEventCheatServerAction(playerId, points, successCallback, failureCallback));
        }
    }
    
    #endif
}
