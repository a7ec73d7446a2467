/*
 * Switches the tutorial type on Enter; a Tutorial request is dropped once the tutorial is
 * finished, and None makes TutorialController disable the animator.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class TutorialChangeAction : ATutorialAction
    {
        [SerializeField]
        private TutorialType tutorialType = TutorialType.None;

        protected override void Enter()
        {
            TutorialService.SetTutorialType(tutorialType);
        }

        protected override void Exit()
        {
        }
    }
}
