/*
 * Sets the animator's move direction parameter to -1 each time a state using this behaviour is
 * entered.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class CitizenAnimationBehavior : StateMachineBehaviour
    {
        public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetInteger(FarmAnimationTypes.MoveDirectionKey, -1);
        }
    }
}
