/*
 * Press and release phases of a click, as 0 and 1.
 */
namespace PELSALIA.AoK
{
	public enum ClickTypes
	{
		CLICK_DOWN = 0,
		CLICK_UP = 1
	}
}
