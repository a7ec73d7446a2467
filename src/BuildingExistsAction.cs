/*
 * Tutorial step that branches once on entry. It fires the Construction trigger when the current
 * farm has at least one building of the configured type. It fires the False trigger otherwise,
 * including when the lookup returns null.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class BuildingExistsAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("The building to compare if the construction finished")]
		private BuildingsType building;

		protected override void Enter()
		{
			IList<BuildingData> buildingDatas = BuildingService.GetAllBuildingsByType(true, FarmService.CurrentFarmType, building);
			if (buildingDatas != null && buildingDatas.Count > 0)
			{
				Tutorial.SetTrigger(TutorialConstant.Construction);
			}
			else
			{
				Tutorial.SetTrigger(TutorialConstant.False);
			}
		}

		protected override void Exit()
		{
		}
	}
}
