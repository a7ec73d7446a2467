/*
 * On entering its attached animator state, resets the production integer parameter to -1.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class BuildingAnimationBehavior: StateMachineBehaviour
	{
		public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			animator.SetInteger(FarmAnimationTypes.Production, -1);
		}
	}
}
