/*
 * Numeric codes for external log events, grouped by thousands: generic logging 1000s, network
 * 2000s, account 3000s, version 4000s, asset bundles 5000s, startup 6000s, balancing 7000s and
 * logging 8000s. Every group except generic logging has a base constant at its even thousand, and
 * its specific codes count up by one from the base plus one. Integer division by 1000 gives the
 * group, so Network_PingFailed (2007) / 1000 is 2.
 */
namespace PELSALIA.AoK
{
	public static class ExtLogErrorCodes
	{
		// Generic Logging Types
		public const int GenericLogging_Warning = 1100;
		/// <summary>
		/// Generic codes step by 100 (1100, 1200, 1300), while the other groups step by 1.
		/// </summary>
		public const int GenericLogging_Error = 1200;
		public const int GenericLogging_Exception = 1300;
		

		// Network Errors
		public const int Network = 2000;
		/// <summary>
		/// Network codes run 2001 to 2012 under base 2000, so the next unused value in the group is
		/// 2013.
		/// </summary>
		public const int Network_CoreInitFailed = 2001;
		public const int Network_UnknownPushServerCommand = 2002;
		public const int Network_SequenceNumberUnknown = 2003;
		public const int Network_ConnectionFailed = 2004;
		public const int Network_ConnectionLost = 2005;
		public const int Network_MessageSentFailed = 2006;
		public const int Network_PingFailed = 2007;
		public const int Network_CoreError = 2008;
		public const int Network_MessageTypeAlreadyRegistered = 2009;
		public const int Network_GameServerError = 2010;
		public const int Network_RTTLog = 2011;
		public const int Network_Retry = 2012;
		
		// Account Errors
		public const int Account = 3000;
		/// <summary>
		/// Account codes run 3001 to 3009 under base 3000.
		/// </summary>
		public const int Account_LoginFailedInternal = 3001;
		public const int Account_RegisterFailedInternal = 3002;
		public const int Account_LoginDenied = 3003;
		public const int Account_RegisterDenied = 3004;
		public const int Account_SavedPlayerIdNotParsable = 3005;
		public const int Account_FacebookConnectError = 3006;
		public const int Account_UUIDError = 3007;
		public const int Account_MissingFbPermissionEmail = 3008;
		public const int Account_MissingFbPermissionFriendlist = 3009;
		
		// Version Errors
		public const int Version = 4000;
		/// <summary>
		/// The only specific code in the version group.
		/// </summary>
		public const int Version_TooLow = 4001;

		// Asset Bundles
		public const int AssetBundle = 5000;
		/// <summary>
		/// Asset bundle codes run 5001 to 5010 under base 5000.
		/// </summary>
		public const int AssetBundle_ConfigFileMalformed = 5001;
		public const int AssetBundle_DownloadFailed = 5002;
		public const int AssetBundle_NoVersionFound = 5003;
		public const int AssetBundle_ManifestMissing = 5004;
		public const int AssetBundle_CircularDependency = 5005;
		public const int AssetBundle_SteamingBundleLoadFailed = 5006;
		public const int AssetBundle_DownloadBundleLoadFailed = 5007;
		public const int AssetBundle_AssetLoadingFailed = 5008;
		public const int AssetBundle_AssetNotBundles = 5009;
		public const int AssetBundle_AssetIsNotAScene = 5010;
		
		// Startup Process
		public const int StartupProcess = 6000;
		/// <summary>
		/// Startup codes run 6001 to 6003, one for each state named.
		/// </summary>
		public const int StartupProcess_InitState = 6001;
		public const int StartupProcess_ConnectState = 6002;
		public const int StartupProcess_FetchDataState = 6003;
		
		// Balancing
		public const int Balancing = 7000;
		/// <summary>
		/// Balancing codes cover an unknown type (7001) and an unknown id (7002).
		/// </summary>
		public const int Balancing_UnknownType = 7001;
		public const int Balancing_UnknownId = 7002;
		
		// Logging
		public const int Logging = 8000;
		/// <summary>
		/// The only specific code in the logging group.
		/// </summary>
		public const int Logging_ThresholdReached = 8001;
	}
}
