/*
 * UI panel layers numbered 0 to 6, from WorldAnchored and Hud through Loading.
 */
namespace PELSALIA.AoK
{
	public enum PanelLayerType
	{
		WorldAnchored = 0,
		Hud = 1,
		Tutorial = 2,
		Callout = 3,
		Highlander = 4,
		Overlay = 5,
		Loading = 6,
	}
}
