/*
 * Chat connection states with explicit values 0 to 3; None is the default.
 */
namespace PELSALIA.AoK
{
	public enum ChatStatus
	{
		None = 0,
		Disconnected = 1,
		Connecting = 2,
		Connected = 3
	}
}
