/*
 * Balloon kinds with explicit values starting at 1, so the default value 0 names no member.
 */
namespace PELSALIA.AoK
{
	public enum BalloonTypes
	{
		Free = 1,
		Pay = 2,
		Ad  = 3,
		DoubleFree = 4
	}
}
