/*
 * Dialog properties; a PreselectedCategory of -1 means no category is chosen, so the first one
 * opens.
 */
namespace PELSALIA.AoK
{
	public class NurseryDialogProperties : IUIProperties
	{
		public int PreselectedCategory = -1;
	}
}
