/*
 * Plays an interaction sound through AudioService, chosen by the blackboard sound type, and ends
 * the action right away.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    public class PlaySoundAction : ActionTask
    {
        public BBParameter<InteractionSoundType> InteractionSoundType;
        public bool Loop;
        public float LoopDelay;
        public bool FadeLoop;

        protected override void OnExecute()
        {
            // Only the looping path uses LoopDelay and FadeLoop; a one-shot play ignores them.
            if (Loop)
            {
                AudioService.PlayLoopSfx(InteractionSoundType.value, LoopDelay, FadeLoop);
            }
            else
            {
                AudioService.PlayInteractionSound(InteractionSoundType.value);
            }
            EndAction(true);
        }
    }
}
