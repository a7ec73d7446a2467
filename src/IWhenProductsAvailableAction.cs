/*
 * Action to run once products are available.
 */
namespace PELSALIA.AoK
{
	public interface IWhenProductsAvailableAction
	{
		void RunWhenProductsAvailable();
	}
}
