/*
 * Action button for a league promotion, tied to one league kind (co-op, player or collect). It
 * computes the same values as DemoteLeagueLevelActionButtonElement and differs only in its action
 * type and the cast in IsBasedOnSameData. On click it reads the stored last level and the current
 * level, records the current level as seen, and opens the league promotion dialog in the
 * foreground.
 */
using UnityEngine;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated;

namespace PELSALIA.AoK
{
	public class PromoteLeagueLevelActionButtonElement : IActionButtonElement
	{
		private readonly eventType eventType;

		public PromoteLeagueLevelActionButtonElement(eventType eventType)
		{
			this.eventType = eventType;
		}

		public ActionButtonType ActionType => ActionButtonType.PromoteLeagueLevel;

		public bool RemoveOnClick => true;

		public FarmsType FarmsType => FarmsType.None;

		public void OnClick()
		{

			LeaguePromoteDialogProperties props = new LeaguePromoteDialogProperties();
			props.EventType = eventType;


			// Both levels stay 0 for any other eventType, so the dialog gets PromotionType 0,
			// LeagueType 0 and LeagueLevel 3.
			int lastLeagueLevel = 0;
			int currentLeagueLevel = 0;
			switch (eventType)
			{
				case eventType.coopLeague:
					{
						// The stored value is read before the current level is recorded;
						// PlayerPrefs.GetInt returns 0 for a missing key.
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

			// For example, last 3 and current 4 give PromotionType 1, LeagueType (4 - 1) / 3 = 1
			// and LeagueLevel 4 % 3 = 1.
			props.PromotionType = currentLeagueLevel - lastLeagueLevel;
			props.LeagueType = ((currentLeagueLevel - 1) / 3);
			props.LeagueLevel = currentLeagueLevel % 3;

			// A multiple of 3 is the top level of its group, e.g. current 3 gives LeagueType 0 and
			// LeagueLevel 3.
			if (props.LeagueLevel == 0) props.LeagueLevel = 3;


			UIService.OpenDialog(new OpenDialogVO(
				ScreenIdentifierType.LeaguePromotionDialogIdentifier, 
				props,
				DialogPriority.Foreground
			));
		}

		public bool IsBasedOnSameData(IActionButtonElement other)
		{
			// The cast runs only after the action types match, because && skips its right operand
			// otherwise.
			return ActionType == other.ActionType && eventType == ((PromoteLeagueLevelActionButtonElement)other).eventType;
		}

		public string GetActionIcon()
		{
			return Configurations.ActionButtonDefinition.GetIconName(ActionType);
		}
	}
}
