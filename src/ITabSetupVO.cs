/*
 * Tab setup data: order index, unique id, icon and title, hidden and inactive flags with inactive
 * text, and a settable indicator flag with its sprite name.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	// Tab menu setup interface
	public interface ITabSetupVO
	{
		int Index { get; }
		int UniqueId { get; }
		string IconName { get; }
		string TitleText { get; }
		bool IsHidden { get; }
		bool IsInactive { get; }
		string IsInactiveText { get; }
		bool ShowIndicator { get; set; }
		string IndicatorSpriteName { get; set; }
	}
}
