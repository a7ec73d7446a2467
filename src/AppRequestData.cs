/*
 * Immutable pair holding a request identifier and the identifier of the player who sent it.
 */
namespace PELSALIA.AoK {
	public class AppRequestData {
		public readonly string RequestId;
		public readonly string SenderId;

		public AppRequestData(string requestId, string senderId) {
			this.RequestId = requestId;
			this.SenderId = senderId;
		}
	}
}
