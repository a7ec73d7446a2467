/*
 * Mutable quest task data: owning quest and task index, current and target amounts, display sprite
 * and text, a show-me flag, skip cost and update indicator state.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public interface IQuestTask
	{
		FarmsType FarmType { get; set; }
		int QuestId { get; set; }
		int Index { get; set; }
		int CurrentAmount { get; set; }
		int TargetAmount { get; set; }
		string ResourceSpriteName { get; set; }
		string DescriptionText { get; set; }
		bool HasShowMe { get; set; }
		int SkipCost { get; set; }
		QuestUpdateIndicatorState UpdateIndicatorState { get; set; }
	}
}
