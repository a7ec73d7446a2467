/*
 * Four contracts cart states, idle or moving in either direction.
 */
namespace PELSALIA.AoK
{
	public enum ContractsCartState
	{
		IdleForward,
		Forward,
		Backward,
		IdleBackward
	}
}
