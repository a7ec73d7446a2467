/*
 * Dialog lifecycle states from None through Scheduled and Visible to Closed, numbered 0 to 3.
 */
namespace PELSALIA.AoK
{
	public enum DialogState
	{
		None,
		Scheduled,
		Visible,
		Closed
	}
}
