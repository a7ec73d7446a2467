/*
 * Reward display data: tooltip text inherited, plus a picture name and a description.
 */
namespace PELSALIA.AoK
{
	public interface IRewardVO : ITooltipVO
	{
		string PicName { get; }
		string Description { get; }
	}
}
