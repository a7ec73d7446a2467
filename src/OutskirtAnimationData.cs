/*
 * Per-outskirt animation record: its controller, start position and animation offset.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public struct OutskirtAnimationData
	{
		public OutskirtBuildingController outskirtBuildingController;
		public Vector3 startPosition;
		public float animationOffset;
	}
}
