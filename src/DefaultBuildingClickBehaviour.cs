/*
 * Decides what a tap or long tap on a farm building does. A tap is checked in a fixed order:
 * collect finished production, then finish construction, then finish an upgrade, and otherwise
 * open the context menu. A long tap hands the building to the movement service and switches the
 * farm into movement state.
 */
namespace PELSALIA.AoK
{
	public class DefaultBuildingClickBehaviour : IBuildingClickBehaviour
	{
		public void ExecuteTap(IsoBuildingComponent clickedBuilding)
		{
			// Both lookups use the building's own player, farm type and id, and either may be
			// null.
			ProductionData productionData = ProductionService.GetProductionData(clickedBuilding.BuildingData.IsMyPlayer, clickedBuilding.BuildingData.FarmType, clickedBuilding.BuildingData.BuildingId);
			ConstructionData constructionData = BuildingService.GetConstructionData(clickedBuilding.BuildingData.IsMyPlayer, clickedBuilding.BuildingData.FarmType, clickedBuilding.BuildingData.BuildingId);

			// Production is checked first, so a building with ready products collects them even if
			// its construction or upgrade has also finished.
			if (productionData != null && productionData.RemainingTime.RemainingTime <= 0f)
			{
				ProductionService.CollectProducts(productionData, clickedBuilding.BuildingData);
			}
			else if (constructionData != null && constructionData.RemainingTime.RemainingTime <= 0f && constructionData.BuildingState == BuildingState.Constructing)
			{
				HapticFeedbackService.Trigger(HapticFeedbackType.Success);
				ParticleService.ShowParticle(clickedBuilding.BuildingData, ParticleType.BuildingCelebration);
				FinishConstructionServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, clickedBuilding.BuildingData.BuildingId);
			}
			else if (constructionData != null && constructionData.RemainingTime.RemainingTime <= 0f && constructionData.BuildingState == BuildingState.Upgrading)
			{
				HapticFeedbackService.Trigger(HapticFeedbackType.Success);
				ParticleService.ShowParticle(clickedBuilding.BuildingData, ParticleType.BuildingCelebration);
				FinishUpgradeServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, clickedBuilding.BuildingData.BuildingId);
			}
			else
			{
				// Reached for any building with nothing ready, including one whose timers are
				// still running.
				ContextMenuService.OpenContextMenu(clickedBuilding);
			}
		}

		public void ExecuteLongTap(IsoBuildingComponent clickedBuilding)
		{
			MovementService.SetBuilding(clickedBuilding.BuildingData);
			FarmStateService.GoToMovementState();
		}
	}
}
