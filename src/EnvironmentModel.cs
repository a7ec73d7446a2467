/*
 * Process-wide mutable static identifiers and game version; each field holds its default value
 * until assigned.
 */
namespace PELSALIA.AoK
{
	public static class EnvironmentModel
	{
		public static int   InstanceId;
		public static int   ZoneId;
		public static byte  NetworkId;
		public static byte  GameId;
		public static GameVersion	GameVersion;
	}
}
