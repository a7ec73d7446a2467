/*
 * Opens the advisor dialog in the foreground with localized texts, a character and placement from
 * the setup, and a continue hint. Confirming the dialog calls back into this action, which sets
 * the Panel trigger on Tutorial so the state machine can leave the step. Exit does nothing.
 */
using Core.Localization;
using PELSALIA.AoK.Generated;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
    public class TutorialWelcomeAction : ATutorialAction
    {
        [SerializeField, LocalizedString, Tooltip("The text ID for the speech bubble header of the advisor")]
        private string headerTextID = null;

        [SerializeField, LocalizedString, Tooltip("The text ID for the speech bubble body of the advisor")]
        private string bodyTextID = null;

        [SerializeField]
        private AdvisorDialogSetup advisorSetup = default(AdvisorDialogSetup);

        [SerializeField, Tooltip("Has the advisor a header text?")]
        private bool headerTextVisible = true;

        protected override void Enter()
        {
            // A hidden header is sent as an empty string without a lookup, and InputDelay and
            // PointerDirection are passed through from the setup unchanged.
            UIService.OpenDialog(new OpenDialogVO(
                ScreenIdentifierType.AdvisorDialogIdentifier,
                new AdvisorProperties
                {
                    Anchor = advisorSetup.Anchor,
                    AnchoredPosition = advisorSetup.AnchoredPosition,
                    Size = advisorSetup.Size,
                    PointerDirection = advisorSetup.PointerDirection,
                    InputDelay = advisorSetup.InputDelay,
                    ConfirmAction = OnConfirmButtonPressed,
                    IsContinueTextVisible = true,
                    Advisor = new AdvisorTechingVO
                    {
                        AdvisorPicName = advisorSetup.CharacterName,
                        ContentText = Localize.Text(bodyTextID),
                        HeaderText = headerTextVisible ? Localize.Text(headerTextID) : string.Empty
                    }
                },
                DialogPriority.Foreground));
        }

        protected override void Exit()
        {
        }

        /// <summary>
        /// With the tutorial's auto play on, the step confirms itself while it waits for the tap.
        /// </summary>
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The check runs on each state update, so with auto play the trigger is set again on
            // every update until the animator leaves this state.
            if (TutorialService.AutoPlay) OnConfirmButtonPressed();
        }

        /// <summary>
        /// This is the dialog's ConfirmAction callback; it only sets the Panel trigger and leaves
        /// the dialog itself alone.
        /// </summary>
        private void OnConfirmButtonPressed()
        {
            Tutorial.SetTrigger(TutorialConstant.Panel);
        }
    }
}
