/*
 * Passes TrackingId to TutorialService.CurrentGameState, then ends the action with success in the
 * same frame.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    public class IntroTrackingAction : ActionTask
    {
        public string TrackingId;
        protected override void OnExecute()
        {
            TutorialService.CurrentGameState(TrackingId);
            EndAction(true);
        }
    }
}
