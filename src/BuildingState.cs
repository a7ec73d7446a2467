/*
 * Building states; None is 0, so an unset field reads as None.
 */
namespace PELSALIA.AoK
{
	public enum BuildingState
	{
		None,
		Idle,
		Constructing,
		Upgrading,
		Demolishing
	}
}
