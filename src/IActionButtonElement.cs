/*
 * Action button entry contract: its action and farm type, whether a click removes it, click
 * handling, an icon name, and a check for whether two entries rest on the same data.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public interface IActionButtonElement
	{
		ActionButtonType ActionType { get; }
		FarmsType FarmsType  { get; }
		bool RemoveOnClick { get; }
		void OnClick();
		bool IsBasedOnSameData(IActionButtonElement other);
		string GetActionIcon();
	}
}
