/*
 * Handles a tap on a locked farm expansion. The tap sound always plays first. An unlockable
 * expansion opens the expansion dialog with the active discount event data. An expansion occupied
 * by an orc hunt is collected. Any other expansion gets an "unavailable" tooltip.
 */
using PELSALIA.AoK.Generated;
using IsoTools;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class DefaultLockedExpansionClickBehavior : ILockedExpansionClickBehavior
	{
		public void Execute(int expansionId)
		{
			AudioService.PlayInteractionSound(InteractionSoundType.TapInteractableItem);

			if (ExpansionService.IsExpansionUnlockable(expansionId, FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType))
			{
				ExpansionDiscountEventData activeEventData = ExpansionService.GetActiveEventData();
				ExpansionDialogProperties dialogProperties = new ExpansionDialogProperties(expansionId, activeEventData);
				UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ExpansionDialogIdentifier, dialogProperties));
			}
			else if (OrcHuntService.IsExpansionOccupiedByOrcHunt(expansionId))
			{
				OrcHuntService.Collect(expansionId);
			}
			else
			{
				// The tooltip sits two tiles past the expansion's iso position on both axes; for
				// an expansion at (10, 4) the point converted to screen space is (12, 6, 0).
				IntVector2 expansionPosition = ExpansionService.GetExpansionPosition(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, expansionId);
				Vector3 expansionWorldPosition = IsoWorld.Instance.IsoToScreen(new Vector3(expansionPosition.x + 2, expansionPosition.y + 2));

				TooltipService.DropTooltip(Core.Localization.Localize.Text("floatingText_ExpansionUnavailable"), expansionWorldPosition, FarmSpaceType.Worldspace);
			}
		}
	}
}
