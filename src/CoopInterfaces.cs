/*
 * Co-op data: a message record with a type, an integer creation timestamp and string variables,
 * plus member roles from Leader to Candidate.
 */
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public struct CoopMessageData
	{
		public CoopMessageType MessageType;
		public int CreationTimeStamp;
		public string[] Variables;
	}

	public enum CoopRole
	{
		Leader,
		Deputy,
		Member,
		Candidate
	}
}
