/*
 * Network action for the UpdateTraderEvent command. It sends an empty request and does nothing
 * with the response, errors, lost requests or client prediction.
 */
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public class UpdateTraderEventServerAction : AServerAction<UpdateTraderEventRequest, UpdateTraderEventResponse>
	{
		public override int CommandId
		{
			get { return (int) Command.UpdateTraderEvent; }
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

		public override Google.Protobuf.IMessage CreateRequestMessage()
		{
			// The request carries no fields, not even the player id that TraderInfoServerAction
			// sends.
			return new UpdateTraderEventRequest();
		}

		protected override void HandleResponse(UpdateTraderEventResponse message)
		{
		}

		protected override void HandleError(UpdateTraderEventResponse message, StatusCode statusType)
		{
		}
	}
}
