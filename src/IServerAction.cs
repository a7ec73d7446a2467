/*
 * Server request contract: builds the request message, parses the reply with its status code, runs
 * client-side prediction or rollback, handles lost requests, and exposes callbacks, a command id,
 * and retry and error-dialog flags.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public interface IServerAction
	{
		void ParseMessage(StatusCode statusCode, ByteString data);
		bool RetryOnReconnect { get; }
		bool ShowGeneralErrorDialog { get; }

		Action SuccessCallback { get; }
		Action<StatusCode> FailureCallback { get; }
		int CommandId { get; }
		void StartClientSidePrediction();
		void StartRollbackClientSidePrediction();
		void HandleLostRequest();
		IMessage CreateRequestMessage();
	}
}
