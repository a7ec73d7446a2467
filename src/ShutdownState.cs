/*
 * App state that does no work: Enter and Exit each return a resolved promise, it can be reached
 * from any state, and its list of valid transition states is empty.
 */
using System;

namespace PELSALIA.AoK
{
	public class ShutdownState : AppStateService.AAppState
	{
		private static readonly Type[] validTransitionStates = Array.Empty<Type>();

		public override Type[] ValidTransitionStates
		{
			get { return validTransitionStates; }
		}

		public override bool IsAccessibleFromAnyState
		{
			get { return true; }
		}

		public override Promise Enter(AppStateService.AAppState previousState)
		{
			var result = new Promise();

			result.Resolve();
			return result;
		}

		public override Promise Exit(AppStateService.AAppState nextState)
		{
			var result = new Promise();

			result.Resolve();
			return result;
		}
	}
}
