/*
 * Network client limits: 3 connection attempts, a buffer size of 65536 (2^16) and a connection
 * timeout of 5000.
 */
namespace PELSALIA.AoK
{
	public static class NetworkClientConstants
	{
		public const int MaxConnectionAttempts = 3;

		public const int BufferSize = 65536;

		public const int ConnectionTimeout = 5000;
	}
}
