/*
 * Tutorial step that, on entry, closes the configured panel, identified by its name paired with
 * "Default".
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class ClosePanelAction : ATutorialAction
	{
		[SerializeField]
		[PanelType]
		[Tooltip("The panel identifier use the name from the PanelType.cs")]
		private string panelIdentifier;

		protected override void Enter()
		{
			UIService.ClosePanel(new ScreenIdentifier(panelIdentifier, "Default"));
		}

		protected override void Exit()
		{
		}
	}
}
