/*
 * Opens the quest dialog in the foreground with a chosen quest preselected; nothing here waits for
 * the dialog or closes it on Exit.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ShowQuestMenuAction : ATutorialAction
    {
        [SerializeField, Tooltip("Preselect the quest")]
        private QuestsType questType;

        protected override void Enter()
        {
            UIService.OpenDialog(new OpenDialogVO(
                ScreenIdentifierType.QuestDialogIdentifier,
                new QuestDialogProperties {PreselectedQuest = questType},
                DialogPriority.Foreground));
        }

        protected override void Exit()
        {
        }
    }
}
