/*
 * Tutorial step that, on entry, turns long press on buildings on or off through the scene's
 * building controller. It does nothing when no controller is found, and leaving the state does not
 * restore the previous setting.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class LongPressAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("Should the long press for buildings enable = true disable = false")]
		private bool longPressEnable;

		protected override void Enter()
		{
			BuildingController buildingController = SceneInfoService.Get<BuildingController>();
			if (buildingController != null)
				buildingController.IsLongPressEnable = longPressEnable;
		}

		protected override void Exit()
		{
		}
	}
}
