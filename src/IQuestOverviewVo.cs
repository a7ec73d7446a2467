/*
 * Quest list entry data: two sprite names, quest state and id, a selection flag, and event and
 * timed flags.
 */
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public interface IQuestOverviewVO
	{
		string LeftSpriteName { get; }
		string RightSpriteName { get; }
		QuestStateType State { get; }
		int QuestId { get; }		
		bool Selected { get; }
		bool IsEventQuest { get; }		
		bool IsTimedQuest { get; }
	}
}
