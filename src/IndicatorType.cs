/*
 * Indicator kinds: none, event, and three progress stages.
 */
namespace PELSALIA.AoK
{
	public enum IndicatorType
	{
		None,
		Event,
		ProgressIdle,
		ProgressRunning,
		ProgressCompleted,
	}
}
