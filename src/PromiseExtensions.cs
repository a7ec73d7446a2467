/*
 * Extensions that return a promise settling a given number of seconds after the source promise
 * resolves, using a coroutine with Unity's WaitForSeconds. The generic form passes the source's
 * result on.
 */
using System.Collections;
using UnityEngine;

namespace PELSALIA.AoK
{
	public static class PromiseExtensions
	{
		public static IPromise WaitFor(this IPromise promise, float delay)
		{   
			var resultPromise = new Promise();
			
			// Only success is forwarded: with no fail callback, a rejected source leaves the
			// returned promise Pending.
			promise.Then(
				() =>
				{
					UnityEventHook.StartCoroutine(DelayedCallback(delay, resultPromise));
				}
			);
			
			return resultPromise;
		}

		public static IPromise<T> WaitFor<T>(this IPromise<T> promise, float delay)
		{
			var resultPromise = new Promise<T>();
			
			promise.Then(
				(result) =>
				{
					UnityEventHook.StartCoroutine(DelayedCallback(delay, resultPromise, result));
				}
			);
			
			return resultPromise;
		}
		
		
		private static IEnumerator DelayedCallback(float delay, Promise delayedPromise)
		{
			yield return new WaitForSeconds(delay);
			delayedPromise.Resolve();
		}
		
		private static IEnumerator DelayedCallback<T>(float delay, Promise<T> delayedPromise, T result)
		{
			yield return new WaitForSeconds(delay);
			delayedPromise.Resolve(result);
		}
	}
}
