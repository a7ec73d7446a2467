/*
 * Tutorial step that fires the Dialog trigger when the configured dialog is visible. This happens
 * either at once on entry or when a later DialogVisible event reports the same screen identifier.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class IsDialogVisibleAction : ATutorialAction
	{
		[SerializeField]
		[DialogType]
		[Tooltip("The dialog identifier use the name from the DialogType.cs")]
		private string dialogIdentifier;

		private ScreenIdentifier screenIdentifier;

		protected override void Enter()
		{
			screenIdentifier = new ScreenIdentifier(dialogIdentifier, "Default");

			// The handler is attached before the visibility check, so a dialog shown right after
			// the check still fires the trigger.
			UIService.DialogVisible += OnDialogVisible;

			if (UIService.IsDialogVisible(screenIdentifier))
			{
				Tutorial.SetTrigger(TutorialConstant.Dialog);
			}
		}

		protected override void Exit()
		{
			UIService.DialogVisible -= OnDialogVisible;
		}

		private void OnDialogVisible(ScreenIdentifier identifier)
		{
			if (screenIdentifier == identifier)
			{
				Tutorial.SetTrigger(TutorialConstant.Dialog);
			}
		}
	}
}
