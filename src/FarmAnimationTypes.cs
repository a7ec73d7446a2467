/*
 * Holds Animator parameter hashes computed once from their names, for use by farm animations.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public static class FarmAnimationTypes
	{
		public static readonly int Production = Animator.StringToHash("Production");
		public static readonly int MoveDirectionKey = Animator.StringToHash("MoveDirection");
	}
}
