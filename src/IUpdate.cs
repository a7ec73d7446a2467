/*
 * Single per-update callback.
 */
namespace PELSALIA.AoK
{
	public interface IUpdate
	{
		void UpdateCall();
	}
}
