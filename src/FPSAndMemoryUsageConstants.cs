/*
 * Holds an event id and two integer constants for FPS and memory usage reporting.
 */
namespace PELSALIA.AoK
{
	public static class FPSAndMemoryUsageConstants
	{
		public const int EVENT_ID = 131;
		public const int MEMORY_USAGE = 0;
		public const int FPS = 0;
	}
}
