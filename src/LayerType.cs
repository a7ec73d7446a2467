/*
 * Names layer index 4 as UI.
 */
namespace PELSALIA.AoK
{
	public enum LayerType
	{
		UI = 4,
	}
}
