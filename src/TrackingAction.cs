/*
 * Reports a funnel state name to tracking on Enter and passes the same name to PreviousGameState
 * on Exit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
    public class TrackingAction : ATutorialAction
    {
        [SerializeField] private string tracking = null;

        protected override void Enter()
        {
            // CurrentGameState skips a null or empty name.
            TutorialService.CurrentGameState(tracking);
        }

        protected override void Exit()
        {
            TutorialService.PreviousGameState(tracking);
        }
    }
}
