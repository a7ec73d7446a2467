/*
 * Whether coordinates are in world space or screen space.
 */
namespace PELSALIA.AoK
{
	public enum FarmSpaceType
	{
		Worldspace,
		Screenspace,
	}
}
