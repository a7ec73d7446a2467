/*
 * Base for tutorial steps that run as Animator state behaviours. Entering a state stores the
 * Animator as Tutorial and then calls Enter, and leaving the state calls Exit.
 */
using System.Diagnostics;
using UnityEngine;

namespace PELSALIA.AoK
{
	public abstract class ATutorialAction : StateMachineBehaviour
	{
		protected Animator Tutorial { get; private set; }

		public sealed override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Tutorial is set before Enter so that subclasses can set triggers on the tutorial
			// Animator from Enter and from their later event handlers.
			Tutorial = animator;
			Enter();
		}

		public sealed override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			Exit();
		}

		protected abstract void Enter();

		protected abstract void Exit();

		/// <summary>
		/// Calls to this method are compiled out unless DEBUG is defined.
		/// </summary>
		[Conditional("DEBUG")]
		private void Log(string message)
		{
		}
	}
}
