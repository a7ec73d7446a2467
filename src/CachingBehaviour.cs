/*
 * Two-way caching choice; Cached is 0 and therefore the default.
 */
namespace PELSALIA.AoK
{
	public enum CachingBehaviour
	{
		Cached,
		Uncached
	}
}
