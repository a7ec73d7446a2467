/*
 * Tutorial step that, on entry, sets the main camera's zoom to a configured value between 10
 * (near) and 50 (far). The change is skipped when no main camera exists.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class CameraZoomAction : ATutorialAction
	{
		[SerializeField]
		[Range(10f, 50f)]
		[Tooltip("The value to zoom in a range between 10 (near) 50 (far)")]
		private float zoom = 10f;

		protected override void Enter()
		{
			if(CameraService.MainCamera != null)
				CameraService.MainCamera.Zoom = zoom;
		}

		protected override void Exit()
		{
		}
	}
}
