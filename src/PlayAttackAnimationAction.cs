/*
 * Activates the assigned ability VFX object, starts the attack animation on the blackboard unit,
 * and ends the action in the same frame.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    public class PlayAttackAnimationAction : ActionTask
    {
        public BBParameter<WorldMapUnitComponent> Unit;
        public GameObject AbilityVfx;

        protected override void OnExecute()
        {
            AbilityVfx.SetActive(true);
            Unit.value.PlayAttackAnimation();
            EndAction(true);
        }
    }
}
