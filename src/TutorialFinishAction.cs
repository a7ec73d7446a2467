/*
 * Ends the tutorial once the player reaches a set level. It marks the tutorial finished, opens a
 * finish dialog with localized texts at a chosen priority, reports the finish to tracking and
 * sends a device connect action. If the level is already reached on Enter, this happens at once;
 * otherwise the action waits for level changes.
 */
using Core.Localization;
using PELSALIA.AoK.Generated;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
    public class TutorialFinishAction : ATutorialAction
    {
        [SerializeField, LocalizedString]
        private string headerTextID = null;
        [SerializeField, LocalizedString]
        private string speechBubbleTextID = null;
        [SerializeField]
        private DialogPriority priority;
        /// <summary>
        /// Left at 0, any non-negative level passes and the tutorial ends as soon as the step is
        /// entered.
        /// </summary>
        [SerializeField]
        private int endPlayerLevel;

        protected override void Enter()
        {
            if (PlayerService.MyPlayer.Level >= endPlayerLevel)
            {
                FinishTutorial();
            }
            else
            {
                PlayerService.MyPlayerLevelChanged += OnPlayerLevelChanged;
            }
        }

        /// <summary>
        /// Example: with endPlayerLevel 3, a change to level 2 is ignored, while a change to level
        /// 3 finishes and unsubscribes, so the finish runs only once.
        /// </summary>
        private void OnPlayerLevelChanged(int playerLevel)
        {
            if (playerLevel >= endPlayerLevel)
            {
                FinishTutorial();
                PlayerService.MyPlayerLevelChanged -= OnPlayerLevelChanged;
            }
        }

        private void FinishTutorial()
        {
            TutorialService.MarkTutorialAsFinished();
            UIService.OpenDialog(new OpenDialogVO(
                ScreenIdentifierType.TutorialFinishDialogIdentifier,
                new TutorialFinishProperties()
                {
                    SpeechBubbleText = Localize.Text(speechBubbleTextID),
                    HeaderText = Localize.Text(headerTextID)
                },
                priority));
            Tracking.TutorialFinished();
            DeviceConnectServerAction.Send(PlayerModel.MyPlayerId, null,null);
        }

        protected override void Exit()
        {
            // Leaving the step before the level is reached drops the pending wait.
            PlayerService.MyPlayerLevelChanged -= OnPlayerLevelChanged;
        }
    }
}
