/*
 * Doghouse dialog tabs; the main dialog is 0.
 */
namespace PELSALIA.AoK
{
	public enum DoghouseDialogTab
	{
		MainDialog,
		PremiumTab,
	}
}
