/*
 * Tutorial step that, on entry, allows or blocks camera movement by setting the main camera's
 * tutorial flag to the inverse of active. It does nothing when no main camera exists.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class CameraInputAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("Can the camera move on the farm?")]
		private bool active;

		protected override void Enter()
		{
			if(CameraService.MainCamera != null)
				CameraService.MainCamera.IsRunningTutorial = !active;
		}

		protected override void Exit()
		{
		}
	}
}
