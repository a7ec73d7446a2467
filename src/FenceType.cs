/*
 * Fence piece kinds: lane, three pillar variants and a gate.
 */
namespace PELSALIA.AoK
{
	public enum FenceType
	{
		Lane,
		InnerPillar,
		Pillar,
		OuterPillar,
		Gate
	}
}
