/*
 * Three balloon collect modes, numbered 0 to 2: None, Ad and Double.
 */
namespace PELSALIA.AoK
{
	public enum BalloonAdCollectType
	{
		None,
		Ad,
		Double
	}
}
