/*
 * String keys for external log entries, plus the logging endpoint base. Each Key constant names
 * one record field, covering identity, device hardware, error details, server address, asset data
 * and timing.
 */
namespace PELSALIA.AoK
{
	public static class ExtLogConstants
	{
		public const string API_URL = "https://logging.game.example";
		
		/// <summary>
		/// Values often differ from constant names: KeyProcessorType is "cpu" and KeySystemMemory
		/// is "mem_size". Changing a value changes the key text, while renaming a constant does
		/// not.
		/// </summary>
		public const string KeyGameId = "gameId";
		public const string KeyUsedCDN = "cdn";
		public const string KeyClientVersion = "clientVersion";
		public const string KeyCountryCode = "countrCode";
		public const string KeyPlayerId = "playerId";
		public const string KeyNetworkId = "networkId";
		public const string KeyDeviceType = "deviceType";
		public const string KeyIsDebugVersion = "isDebugVersion";
		public const string KeyProcessorType = "cpu";
		public const string KeyGPUMemory = "gpu_mem";
		public const string KeyGPUName = "gpu";
		public const string KeySystemMemory = "mem_size";
		public const string KeyOS = "os";
		public const string KeyEventId = "eventId";
		public const string KeySuberrorId = "subErrorId";
		public const string KeyErrorText = "errorText";
		public const string KeyServerIP = "serverIP";
		public const string KeyServerPort = "serverPort";
		public const string KeyAssetName = "assetName";
		public const string KeyAssetVersion = "assetVersion";
		public const string KeyRTTDelay = "rttDelay";
		public const string KeyTrackingId = "trackingId";
		public const string KeyStackTrace = "stackTrace";
		public const string KeyNetworkHttpError = "networkHttpError";
		public const string KeyPlatform = "platform";
		
	}
}
