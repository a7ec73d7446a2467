/*
 * Supplies tooltip text.
 */
namespace PELSALIA.AoK
{
	public interface ITooltipVO
	{
		string TooltipText { get; }
	}
}
