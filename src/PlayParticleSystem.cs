/*
 * Starts the particle system taken from the blackboard and ends the action immediately, without
 * waiting for the particles to finish.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("VFX")]
    public class PlayParticleSystem : ActionTask
    {
        public BBParameter<ParticleSystem> ParticleSystem;

        protected override void OnExecute()
        {
            ParticleSystem.value.Play();
            EndAction(true);
        }
    }
}
