/*
 * Opens the build menu dialog in the foreground on the Buildings tab with a building preselected.
 * It sets the Dialog trigger on Tutorial when that dialog reports it has opened, and Exit stops
 * listening.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ShowBuildMenuAction : ATutorialAction
    {
        [SerializeField, Tooltip("The building that should be preselected")]
        private BuildingsType building = BuildingsType.None;

        private ScreenIdentifier screenIdentifier;

        protected override void Enter()
        {
            screenIdentifier = ScreenIdentifierType.BuildMenuDialogIdentifier;
            UIService.OpenDialog(new OpenDialogVO(
                screenIdentifier,
                new BuildMenuProperties
                {
                     Tab = BuildMenuCategoryType.Buildings,
                     PreselectedBuildingId = (int)building
                },
                DialogPriority.Foreground));
            UIService.DialogOpened += OnDialogOpen;
        }

        protected override void Exit()
        {
            UIService.DialogOpened -= OnDialogOpen;
        }

        private void OnDialogOpen(ScreenIdentifier identifier)
        {
            // Dialogs other than the build menu this action opened are ignored.
            if (screenIdentifier == identifier)
            {
                Tutorial.SetTrigger(TutorialConstant.Dialog);
            }
        }
    }
}
