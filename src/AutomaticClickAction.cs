/*
 * Tutorial step that adds nothing on enter or exit. Its per-frame update only forwards to the base
 * StateMachineBehaviour implementation.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public class AutomaticClickAction : ATutorialAction
	{
		protected override void Enter()
		{
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateUpdate(animator, stateInfo, layerIndex);
		}

		protected override void Exit()
		{
		}
	}
}
