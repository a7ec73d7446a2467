/*
 * Balloon phases, numbered 0 to 3 in declaration order from Cooldown.
 */
namespace PELSALIA.AoK
{
	public enum BalloonPhase
	{
		Cooldown,
		Idle,
		Purchase,
		PurchaseBuffer
	}
}
