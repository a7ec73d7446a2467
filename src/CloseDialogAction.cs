/*
 * Tutorial step that, on entry, closes the configured dialog, identified by its name paired with
 * "Default".
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class CloseDialogAction : ATutorialAction
	{
		[SerializeField]
		[DialogType]
		[Tooltip("The dialog identifier use the name from the DialogType.cs")]
		private string dialogIdentifier;

		protected override void Enter()
		{
			UIService.CloseDialog(new ScreenIdentifier(dialogIdentifier, "Default"));
		}

		protected override void Exit()
		{
		}
	}
}
