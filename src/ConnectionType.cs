/*
 * Two network connection kinds, Wifi as 0 and Mobile3G as 1.
 */
namespace PELSALIA.AoK
{
	public enum ConnectionType
	{
		Wifi,
		Mobile3G
	}
}
