/*
 * Tutorial step that fires the Panel trigger when the configured panel is visible, checking on
 * entry and on each PanelVisible event for that identifier. Entering also makes context menus
 * unclosable, and Exit does not change that flag back.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class IsPanelVisibleAction : ATutorialAction
	{
		[SerializeField]
		[PanelType]
		[Tooltip("The panel identifier use the name from the PanelType.cs")]
		private string panelIdentifier;

		private ScreenIdentifier screenIdentifier;

		protected override void Enter()
		{
			ContextMenuService.IsContextMenuClosable = false;

			screenIdentifier = new ScreenIdentifier(panelIdentifier, "Default");

			UIService.PanelVisible += OnPanelVisible;

			if (UIService.IsPanelVisible(screenIdentifier))
			{
				Tutorial.SetTrigger(TutorialConstant.Panel);
			}
		}

		protected override void Exit()
		{
			UIService.PanelVisible -= OnPanelVisible;
		}

		private void OnPanelVisible(ScreenIdentifier identifier)
		{
			// The trigger fires only when the identifier matches and the panel is also visible at
			// that moment.
			if (screenIdentifier == identifier && UIService.IsPanelVisible(screenIdentifier))
			{
				Tutorial.SetTrigger(TutorialConstant.Panel);
			}
		}
	}
}
