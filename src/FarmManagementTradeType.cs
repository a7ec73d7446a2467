/*
 * Trade directions None, Buy and Sell, numbered 0 to 2.
 */
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public enum FarmManagementTradeType
	{
		None,
		Buy,
		Sell
	}
}
