/*
 * Receives animator state changes per layer. T is contravariant through in, so an
 * IAnimatorStateNotifyable<object> can be used where an IAnimatorStateNotifyable<string> is
 * expected.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
	public interface IAnimatorStateNotifyable<in T>
	{
		void StateChanged(int layerIndex, T newState);
	}
}
