/*
 * Game-facing wrapper around BuildingStorageModel. It gates storing the building currently picked
 * by MovementModel on a storage limit, the building type's storeable flag and an idle building
 * state. It then sends a StoreBuildingServerAction, which updates storage through this service.
 * SetBuildingToStorage overwrites a stage's count with a server value. The rest forwards to the
 * model, casting long counts to int.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated;

namespace PELSALIA.AoK
{
	public static class BuildingStorageService
	{
		/// <summary>
		/// Runs once, the first time the class is used, so the model events are only hooked after
		/// something touches this service.
		/// </summary>
		static BuildingStorageService()
		{
			BuildingStorageModel.BuildingAdded += OnBuildingAdded;
			BuildingStorageModel.BuildingRemoved += OnBuildingRemoved;
		}

		public static void StoreBuilding(AdvisorProperties advisor = null)
		{
			// The check counts the building about to be stored: with a limit of 10 and 10 stored,
			// 11 > 10 blocks the store.
			if (BuildingStorageModel.GetStorageAmount() + 1 > BalancingDataService.Constants.temporaryStorageLimit)
			{
				// Dialog
				if (advisor != null)
				{
					// Over the limit only the advisor dialog is shown, and only when an advisor is
					// passed; otherwise the call does nothing.
					UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.AdvisorDialogIdentifier, advisor, DialogPriority.Foreground));
				}
			}
			else
			{
				if (IsCurrentlyStoreable() == true)
				{
					// The building is resolved from the current farm and MovementModel's selected
					// building, so this needs a picked-up building on the active farm.
					var building = BuildingGroundModel.GetBuilding(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, MovementModel.BuildingData.BuildingId);
					// Only the request is sent here; the storage count rises when the server
					// action runs its client prediction.
					StoreBuildingServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, building.BuildingId, null, null);
				}
			}
		}

		public static void SetBuildingToStorage(int buildingId, int stageId, long value)
		{
			// An existing count that differs is set to 0 and then added to, so it ends equal to
			// value: stored 3 and value 5 give 5, and BuildingAdded carries 5.
			if (BuildingStorageModel.TryGetStorageAmount(buildingId, stageId, out var storedValue) == true && storedValue != value)
			{
				BuildingStorageModel.ClearStorage(buildingId, stageId);
				BuildingStorageModel.AddBuildingToStorage(buildingId, stageId, (int) value);
			}
			else if (storedValue <= 0 && value > 0)
			{
				BuildingStorageModel.AddBuildingToStorage(buildingId, stageId, (int) value);
			}
		}

		public static void AddBuildingToStorage(int buildingId, int stageId, long value)
		{
			BuildingStorageModel.AddBuildingToStorage(buildingId, stageId, (int) value);
		}

		public static void RemoveBuildingFromStorage(int buildingId, int stageId, long value)
		{
			BuildingStorageModel.RemoveBuildingFromStorage(buildingId, stageId, (int) value);
		}

		public static Dictionary<int, Dictionary<int, int>> GetStorage()
		{
			return BuildingStorageModel.GetStorage();
		}

		public static bool IsCurrentlyStoreable()
		{
			// Storeable means the selected type has isStoreable set and its placed building is
			// idle; a building in any other state is refused.
			if (MovementModel.BuildingType != null && MovementModel.BuildingType.isStoreable)
			{
				var building = BuildingGroundModel.GetBuilding(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, MovementModel.BuildingData.BuildingId);
				if (building.BuildingState == BuildingState.Idle)
				{
					return true;
				}
			}

			return false;
		}

		private static void OnBuildingAdded(int buildingId, int stageId, int amount)
		{
			
		}

		private static void OnBuildingRemoved(int buildingId, int stageId, int amount)
		{
			
		}

		public static int GetStorageAmount(int buildingId, int stageId)
		{
			// The return value is ignored because a miss already sets amount to 0.
			BuildingStorageModel.TryGetStorageAmount(buildingId, stageId, out var amount);

			return amount;
		}

		public static int GetHighestStage(int buildingId)
		{
			return BuildingStorageModel.GetHighestStage(buildingId);
		}

		public static int GetStorageAmount(int buildingId)
		{
			return BuildingStorageModel.GetStorageAmount(buildingId);
		}

		public static int GetStorageAmount()
		{
			return BuildingStorageModel.GetStorageAmount();
		}
	}
}
