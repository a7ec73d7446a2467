/*
 * Tutorial step that opens the configured dialog on entry. It fires the Dialog trigger when a
 * DialogOpened event reports the same screen identifier.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class OpenDialogAction : ATutorialAction
	{
		[SerializeField]
		[DialogType]
		[Tooltip("The dialog identifier use the name from the DialogType.cs")]
		private string dialogIdentifier;

		private IUIProperties Properties { get; }

		private ScreenIdentifier screenIdentifier;

		protected override void Enter()
		{
			screenIdentifier = new ScreenIdentifier(dialogIdentifier, "Default");

			// The handler is attached before OpenDialog, so an open event raised during that call
			// is caught.
			UIService.DialogOpened += OnDialogOpen;

			UIService.OpenDialog(new OpenDialogVO(screenIdentifier, Properties));
		}

		protected override void Exit()
		{
			UIService.DialogOpened -= OnDialogOpen;
		}

		private void OnDialogOpen(ScreenIdentifier identifier)
		{
			if (screenIdentifier == identifier)
			{
				Tutorial.SetTrigger(TutorialConstant.Dialog);
			}
		}
	}
}
