/*
 * Server action with a prediction step, a rollback of that prediction, and server response
 * handling.
 */
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public interface IRollbackServerAction
	{
		void ApplyPrediction();
		void RollbackPrediction();
		
		void OnHandleServerResponse(IMessage message);
	}
}
