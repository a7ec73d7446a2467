/*
 * Tutorial step that fires the Construction trigger when a building of the configured type
 * completes construction. It listens for completion from Enter until Exit. When
 * checkBuildingAlreadyExist is set, it also fires at once if the first such building is still
 * Constructing but its state has already run out.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class FinishConstructionAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("The building to compare if the construction finished")]
		private BuildingsType building;

		[SerializeField]
		[Tooltip("Check if the building is already present")]
		private bool checkBuildingAlreadyExist;

		protected override void Enter()
		{
			// The subscription is made before the optional check, so a completion raised during
			// that check is not missed.
			BuildingService.ConstructionCompleted += OnConstructionFinish;
			
			if (checkBuildingAlreadyExist)
			{
				IList<BuildingData> buildingDatas = BuildingService.GetAllBuildingsByType(true, FarmService.CurrentFarmType, building);

				// Only the building at index 0 is inspected; other buildings of the same type are
				// not.
				if (buildingDatas != null && buildingDatas.Count > 0
				                          && buildingDatas[0].BuildingState == BuildingState.Constructing
				                          && buildingDatas[0].StateRanOut)
				{
					Tutorial.SetTrigger(TutorialConstant.Construction);
				}
			}
		}

		protected override void Exit()
		{
			BuildingService.ConstructionCompleted -= OnConstructionFinish;
		}

		private void OnConstructionFinish(BuildingData data)
		{
			if (data.XmlId == (int) building)
			{
				Tutorial.SetTrigger(TutorialConstant.Construction);
			}
		}
	}
}
