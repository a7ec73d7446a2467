/*
 * Four compass directions in clockwise order, North as 0 through West as 3.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public enum GroundDirection
	{
		North,
		East,
		South,
		West
	}
}
