/*
 * Dialog presentation size: popup or full screen.
 */
namespace PELSALIA.AoK
{
	public enum DialogScreenType
	{
		Popup,
		FullScreen,
	}
}
