/*
 * Reward entry built from server item data; its description is the localised amount, and it has no
 * tooltip text.
 */
namespace PELSALIA.AoK
{
	public class GrantRewardVO : IRewardVO, ITooltipVO
	{
	    public string TooltipText => null;
	    public string PicName { get; set; }
		public string Description => Core.Localization.Localize.Number(Amount);
		public long Amount { get; set; }
		public int StageId { get; set; }
		public int TypeId { get; set; }
	}
}
