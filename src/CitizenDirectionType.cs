/*
 * Citizen facing directions; None is 0 and the four diagonals follow as 1 to 4.
 */
namespace PELSALIA.AoK
{
	public enum CitizenDirectionType
	{
		None = 0,
		FrontLeft,
		FrontRight,
		BackLeft,
		BackRight
	}
}
