/*
 * Two dialog priorities, Enqueue as 0 and Foreground as 1.
 */
namespace PELSALIA.AoK
{
	public enum DialogPriority
	{
		Enqueue,
		Foreground
	}
}
