/*
 * Haptic styles with explicit values 0 to 6: selection change, three impact strengths, then
 * success, warning and failure.
 */
namespace PELSALIA.AoK
{
	public enum HapticFeedbackType
	{
		SelectionChange = 0,
		ImpactLight = 1,
		ImpactMedium = 2,
		ImpactHeavy = 3,
		Success = 4,
		Warning = 5,
		Failure = 6,
	}
}
