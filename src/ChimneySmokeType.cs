/*
 * Chimney smoke modes: none, only while in production, or always.
 */
namespace PELSALIA.AoK
{
	public enum ChimneySmokeType
	{
		None,
		AnimateInProduction,
		AlwaysAnimate
	}
}
