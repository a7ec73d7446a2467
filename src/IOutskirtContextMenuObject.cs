/*
 * Outskirt context menu target with its type, a displayed shift level, and select and deselect
 * calls.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
	public interface IOutskirtContextMenuObject : IContextMenuObject, IContextMenuNamedObject
	{
		OutskirtsType OutskirtsType { get; }
		int ShiftLevelDisplay { get; }
		void Select();
		void DeSelect();
	}
}
