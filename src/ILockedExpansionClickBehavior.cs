/*
 * Action run with the id of a locked expansion that was clicked.
 */
namespace PELSALIA.AoK
{
	public interface ILockedExpansionClickBehavior
	{
		void Execute(int expansionId);	
	}
}
