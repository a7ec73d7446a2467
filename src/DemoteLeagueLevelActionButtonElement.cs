/*
 * Action button for a league demotion, tied to one league kind (co-op, player or collect). It
 * implements IActionButtonElement directly rather than deriving from AActionButtonElement, so it
 * supplies its own GetActionIcon. On click it reads the stored last league level and the current
 * level for that kind, records the current level as seen, and opens the league promotion dialog in
 * the foreground with the difference and the current level split into a league type and a level
 * within it.
 */
using UnityEngine;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated;

namespace PELSALIA.AoK
{
	public class DemoteLeagueLevelActionButtonElement : IActionButtonElement
	{
		private readonly eventType eventType;

		public DemoteLeagueLevelActionButtonElement(eventType eventType)
		{
			this.eventType = eventType;
		}

		#region IActionButtonElement

		public FarmsType FarmsType => FarmsType.None;

		public ActionButtonType ActionType => ActionButtonType.DemoteLeagueLevel;

		public bool RemoveOnClick => true;

		public void OnClick()
		{

			LeaguePromoteDialogProperties props = new LeaguePromoteDialogProperties();
			props.EventType = eventType;


			// Both levels stay 0 for any other eventType, which gives PromotionType 0, LeagueType
			// 0 (since -1 / 3 truncates to 0) and LeagueLevel 3.
			int lastLeagueLevel = 0;
			int currentLeagueLevel = 0;
			switch (eventType)
			{
				case eventType.coopLeague:
					{
						// The stored value is read before the current level is recorded as seen;
						// PlayerPrefs.GetInt returns 0 when the key has never been written.
						lastLeagueLevel = PlayerPrefs.GetInt("LastCoopLeagueLevel");
						currentLeagueLevel = CoopService.LeagueLevel;
						CoopService.SetLastSeenCoopLeagueLevel(currentLeagueLevel);
						break;
					}
				case eventType.playerLeague:
					{
						lastLeagueLevel = PlayerPrefs.GetInt("LastPlayerLeagueLevel");
						currentLeagueLevel = PlayerService.LeagueLevel;
						PlayerService.SetLastSeenPlayerLeagueLevel(currentLeagueLevel);
						break;
					}
				case eventType.collectLeague:
					{
						lastLeagueLevel = PlayerPrefs.GetInt("LastCollectLeagueLevel");
						currentLeagueLevel = PlayerService.CollectLeagueLevel;
						PlayerService.SetLastSeenCollectLeagueLevel(currentLeagueLevel);
						break;
					}
			}

			// Negative for a demotion, e.g. last 8 and current 7 give -1.
			props.PromotionType = currentLeagueLevel - lastLeagueLevel;
			// Levels are grouped in threes: current 7 gives LeagueType 2 and LeagueLevel 1, while
			// current 6 gives LeagueType 1 and LeagueLevel 0, which becomes 3 below.
			props.LeagueType = ((currentLeagueLevel - 1) / 3);
			props.LeagueLevel = currentLeagueLevel % 3;

			if (props.LeagueLevel == 0) props.LeagueLevel = 3;


			UIService.OpenDialog(new OpenDialogVO(
				ScreenIdentifierType.LeaguePromotionDialogIdentifier,
				props,
				DialogPriority.Foreground
			));
		}

		public bool IsBasedOnSameData(IActionButtonElement other)
		{
			return ActionType == other.ActionType && eventType == ((DemoteLeagueLevelActionButtonElement)other).eventType;
		}

		public string GetActionIcon()
		{
			return Configurations.ActionButtonDefinition.GetIconName(ActionType);
		}

		#endregion
	}
}
