/*
 * Turns a sorting group's enabled flag off and back on, so it ends in the state it started in.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public static class SortingGroupExtensions
	{
		public static void Sort(this UnityEngine.Rendering.SortingGroup group)
		{
			bool active = group.enabled;

			group.enabled = !active;

			group.enabled = active;
		}
	}
}
