/*
 * Returns the SortingGroup that governs an object's render order.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace PELSALIA.AoK
{
	public interface ISortingGroupProvider
	{
		SortingGroup GetRelevantSortingGroup();
	}
}
