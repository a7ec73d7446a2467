/*
 * Sends a device-connect request linking this device's unique identifier to a given player id. It
 * makes no client prediction, and its response, error and lost-request handlers do nothing, so any
 * result reaches callers only through the callbacks passed to the base class.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class DeviceConnectServerAction : AServerAction<DeviceConnectRequest, DeviceConnectResponse>
    {
        private readonly long playerId;

        /// <summary>
        /// The constructor is private, so requests are created only through Send.
        /// </summary>
        private DeviceConnectServerAction(long playerId, System.Action sucessCallback,
                                          System.Action<StatusCode> failureCallback) : base(sucessCallback,
            failureCallback)
        {
            this.playerId = playerId;
        }

        public override int CommandId => (int) ClientRequestType.DeviceConnect;

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        /// <summary>
        /// The device identifier is read when the message is built, not when the action is
        /// constructed.
        /// </summary>
        public override IMessage CreateRequestMessage()
        {
            return new DeviceConnectRequest
            {
                PlayerId = playerId,
                DeviceId = SystemInfoUtils.GetDeviceUniqueIdentifier()
            };
        }

        protected override void HandleResponse(DeviceConnectResponse message) { }

        protected override void HandleError(DeviceConnectResponse message, StatusCode statusType) { }

        public override void HandleLostRequest() { }
        
        public static void Send(long playerId, System.Action sucessCallback, System.Action<StatusCode> failureCallback)
        {
            NetworkService.Request(new DeviceConnectServerAction(playerId, sucessCallback, failureCallback), true);
        }
    }
}
