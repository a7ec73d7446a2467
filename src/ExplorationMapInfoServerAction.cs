/*
 * Server action with command id 51 that sends a FarmInfoRequest for one player id. It does no
 * client prediction and does not read the response, errors or lost requests. Its only effect for
 * callers is the success or failure callback handed to the base class. Send builds the action and
 * passes it to NetworkService.
 */
using Google.Protobuf;
using System;

using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public class ExplorationMapInfoServerAction : AServerAction<FarmInfoRequest, FarmInfoResponse>
	{
		private readonly long PlayerId;

		
		/// <summary>
		/// Private, so instances are only created through Send.
		/// </summary>
		private ExplorationMapInfoServerAction(long playerId,
		                                       Action successCallback,
		                                       Action<StatusCode>
			                                       failureCallback) : base(successCallback, failureCallback) {
			PlayerId = playerId;
		}

		public override int CommandId { get { return 51; } }


		protected override void PredictClient() {
		}

		protected override void RollbackPrediction() {
		}

		public override void HandleLostRequest() {
		}

		public override IMessage CreateRequestMessage() {
			return new FarmInfoRequest {
				PlayerId = PlayerId
			};
		}


		/// <summary>
		/// The response content is not read; callers learn of completion only through the callbacks
		/// given to Send.
		/// </summary>
		protected override void HandleResponse(FarmInfoResponse message) {
		}


		protected override void HandleError(FarmInfoResponse message,
		                                    StatusCode statusType) {
		}

		public static void Send(long playerId,
		                        Action successCallback = null,
		                        Action<StatusCode> failureCallback = null) {
			NetworkService.Request(new ExplorationMapInfoServerAction(playerId,
			                                                          successCallback,
			                                                          failureCallback));
		}
	}
}
