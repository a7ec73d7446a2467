/*
 * Turns an Escape key press into one of four events, chosen by the current farm state, and offers
 * a quit confirmation dialog. A per-frame caller checks IsBackButtonPressed and then calls
 * UpdateButton, which reads the farm state again and raises the event that matches its type.
 */
namespace PELSALIA.AoK
{
    /// <summary> Service for Back Button pressed Logic </summary>
    public static class BackButtonService
    {
        public static event System.Action DefaultPressed;
        public static event System.Action ContextPressed;
        public static event System.Action PlacementPressed;
        public static event System.Action MovementPressed;

        public static void UpdateButton()
        {
            // A state that matches none of the four checked types raises no event.
            FarmStateService.AFarmState currentFarmState = FarmStateService.GetCurrentState();

            if (currentFarmState is DefaultFarmState)
            {
                DefaultPressed.Dispatch();
            }
            else if (currentFarmState is ContextMenuFarmState)
            {
                ContextPressed.Dispatch();
            }
            else if (currentFarmState is PlacementFarmState)
            {
                PlacementPressed.Dispatch();
            }
            else if (currentFarmState is MovementFarmState)
            {
                MovementPressed.Dispatch();
            }
        }

        /// <summary>
        /// GetKeyDown is true only in the frame the key goes down, so holding Escape raises one
        /// event rather than one per frame.
        /// </summary>
        public static bool IsBackButtonPressed()
        {
            // If the Player Presses "Esc" on their keyboard 
            // When the Loading Screen is off
            // If Tutorial is Finished and
            // Farm is Set to a Specific State
            return UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) &&
                  LoadingService.IsLoading == false &&
                  TutorialModel.IsTutorialFinished &&
                  FarmStateService.GetCurrentState() != null;
        }

        public static void CancelQuitGame()
        {
            // Both buttons close the dialog, but only confirm runs an action, which quits the
            // application, so answering no just returns to the game.
            ConfirmationDialogProperties properties = new ConfirmationDialogProperties
            {
                BodyText = Core.Localization.Localize.Text("alert_endGame"),
                HeaderText = Core.Localization.Localize.Text("attention"),
                IsCloseButtonVisible = false,
                IsConfirmButtonVisible = true,
                IsConfirmButtonClosingDialog = true,
                IsCancelButtonVisible = true,
                IsCancelButtonClosingDialog = true,
                ConfirmButtonTextId = "yes",
                CancelButtonTextId = "no",
                ConfirmAction = UnityEngine.Application.Quit,
            };

            ScreenIdentifier identifier = new ScreenIdentifier("ConfirmationDialog", "Cancel Quit Game");
            OpenDialogVO dialog = new OpenDialogVO(identifier, properties, DialogPriority.Foreground);
            UIService.OpenDialog(dialog);
        }
    }
}
