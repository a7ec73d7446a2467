/*
 * Tutorial step that moves the camera to a building of the configured type and fires the Focus
 * trigger once the camera reports a focus. It focuses the first existing match right away. While
 * the state is active, it also refocuses when a matching building is added or when the current
 * farm's buildings are overwritten. Exit removes all three subscriptions.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class CenterBuildingAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("The camera focus the building of this type when it is on the farm")]
		private BuildingsType building;

		protected override void Enter()
		{
			// Handlers are attached before the first focus call, so a Focused event raised by that
			// call is not missed.
			BuildingService.BuildingAdded += OnBuildingAdded;
			BuildingService.BuildingsOverwritten += OnBuildingOverwritten;
			CameraService.MainCamera.Focused += MainCameraOnFocused;

			IList<BuildingData> buildingData = BuildingService.GetAllBuildingsByType(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, building);

			if (buildingData != null && buildingData.Count > 0)
			{
				// When several buildings of the type exist, only the first match is focused.
				buildingData[0].FocusBuildingInIsoView();
			}
		}

		private void MainCameraOnFocused()
		{
			// Unsubscribes itself on the first focus, so only one Focus trigger fires. Exit also
			// removes this handler.
			CameraService.MainCamera.Focused -= MainCameraOnFocused;
			Tutorial.SetTrigger(TutorialConstant.Focus);
		}

		private void OnBuildingOverwritten(FarmsType farmType)
		{
			// Overwrites of any farm other than the current one are ignored.
			if (FarmService.CurrentFarmType != farmType)
			{
				return;
			}

			IList<BuildingData> buildingData = BuildingService.GetAllBuildingsByType(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, building);

			if (buildingData != null && buildingData.Count > 0)
			{
				buildingData[0].FocusBuildingInIsoView();
			}
		}

		private void OnBuildingAdded(BuildingData buildingData)
		{
			// An added building matches when its farm type equals the current farm's and its XmlId
			// equals the enum's integer value.
			if (buildingData.FarmType == FarmService.CurrentFarmType && buildingData.XmlId == (int) building)
			{
				buildingData.FocusBuildingInIsoView();
			}
		}

		protected override void Exit()
		{
			BuildingService.BuildingAdded -= OnBuildingAdded;
			BuildingService.BuildingsOverwritten -= OnBuildingOverwritten;
			CameraService.MainCamera.Focused -= MainCameraOnFocused;
		}
	}
}
