/*
 * Tutorial step that fires the Construction trigger once a building of the configured type has
 * been collected. If any such building on the current farm is already Idle, it fires at once and
 * does not listen. Otherwise it waits for a ConstructionCollected event with a matching XmlId
 * until Exit removes the handler.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class CollectConstructionAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("The building to compare if the construction is collected")]
		private BuildingsType building;

		protected override void Enter()
		{
			bool alreadyFound = false;

			IList<BuildingData> buildingDatas = BuildingService.GetAllBuildingsByType(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, building);
			if (buildingDatas != null && buildingDatas.Count > 0)
			{
				for (int i = 0; i < buildingDatas.Count; i++)
				{
					if (buildingDatas[i].BuildingState == BuildingState.Idle)
					{
						alreadyFound = true;
						Tutorial.SetTrigger(TutorialConstant.Construction);
						// The first Idle match is enough, so the remaining buildings are not
						// checked.
						break;
					}
				}
			}

			if (!alreadyFound)
			{
				BuildingService.ConstructionCollected += OnConstructionCollected;
			}
		}

		protected override void Exit()
		{
			BuildingService.ConstructionCollected -= OnConstructionCollected;
		}

		private void OnConstructionCollected(BuildingData data)
		{
			if (data.XmlId == (int) building)
			{
				Tutorial.SetTrigger(TutorialConstant.Construction);
			}
		}
	}
}
