/*
 * Flags whether an item may be sold and whether it may be bought.
 */
namespace PELSALIA.AoK
{
	public interface ITradableVO 
	{
		bool IsSellable { get; }
		bool IsBuyable { get; }
	}
}
