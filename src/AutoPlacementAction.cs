/*
 * Tutorial step that, on entering, hands its configured grid position to the placement service as
 * the start placement position. Leaving does nothing.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class AutoPlacementAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("disable auto placement when value is bigger than -1")]
		private IntVector2 position = new IntVector2(-1, -1);

		protected override void Enter()
		{
			PlacementService.SetStartPlacementPosition(position);
		}

		protected override void Exit()
		{
		}
	}
}
