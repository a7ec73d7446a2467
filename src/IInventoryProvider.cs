/*
 * Looks up an inventory amount for a resource type, returned as a long.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public interface IInventoryProvider
	{
		long GetValue(ResourcesType resourceType);
	}
}
