/*
 * Holds a single cost type key string for production costs.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public static class CostTypeTypes
	{
		public const string ProductionCost = "productionCost";
	}
}
