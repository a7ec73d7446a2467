/*
 * Promise without a value: callbacks given to Then are queued while the promise is Pending and run
 * at once if it has already settled. Resolve or Reject settles it once, runs the queued callbacks
 * under both list locks and empties the lists. The Then overloads that take a factory return a new
 * promise that follows whatever promise the factory produces. All and Sequence combine several
 * promises into one.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace PELSALIA.AoK
{
	public class Promise : IPromise, IRejectable, IPromiseStatus
	{
		/// <summary>
		/// Only plain Action entries run on Resolve; the cast skips any other delegate type in this
		/// list.
		/// </summary>
		private readonly List<Delegate> doneCallbacks = new List<Delegate>();
		private readonly List<Action<Exception>> failCallbacks = new List<Action<Exception>>();

		public Promise()
		{
			State = Statuses.Pending;
		}

		public Statuses State { get; private set; }

		private Exception Error { get; set; }

		/// <summary>
		/// Returns this promise, not a new one. A success callback is dropped if the promise is
		/// already Rejected, and a fail callback is dropped if it is already Resolved.
		/// </summary>
		public IPromise Then(Action successCallback, Action<Exception> failCallback = null)
		{
			lock (doneCallbacks)
			{
				if (successCallback != null)
				{
					switch (State)
					{
						case Statuses.Pending:
						{
							doneCallbacks.Add(successCallback);
							break;
						}
						case Statuses.Resolved:
						{
							successCallback();
							break;
						}
					}
				}
			}

			lock (failCallbacks)
			{
				if (failCallback != null)
				{
					switch (State)
					{
						case Statuses.Pending:
						{
							failCallbacks.Add(failCallback);
							break;
						}
						case Statuses.Rejected:
						{
							failCallback(Error);
							break;
						}
					}
				}
			}

			return this;
		}

		/// <summary>
		/// The returned promise settles with the promise produced by successCallback. If this one
		/// is Rejected, failCallback sees the error, the factory never runs and the new promise is
		/// rejected with the same error.
		/// </summary>
		public IPromise Then(Func<IPromise> successCallback, Action<Exception> failCallback)
		{
			var resultPromise = new Promise();
			switch (State)
			{
				case Statuses.Resolved:
				{
					ExecuteFunc(successCallback, resultPromise);
					break;
				}
				case Statuses.Pending:
				{
					Then(() => ExecuteFunc(successCallback, resultPromise), RejectedCallback(failCallback, resultPromise));
					break;
				}
				case Statuses.Rejected:
				{
					failCallback?.Invoke(Error);
					resultPromise.Reject(Error);
					break;
				}
			}

			return resultPromise;
		}

		public IPromise<T> Then<T>(Func<IPromise<T>> successCallback, Action<Exception> failCallback)
		{
			var resultPromise = new Promise<T>();
			switch (State)
			{
				case Statuses.Resolved:
				{
					ExecuteFuncT(successCallback, resultPromise);
					break;
				}
				case Statuses.Pending:
				{
					Then(() => ExecuteFuncT(successCallback, resultPromise), RejectedCallback(failCallback, resultPromise));
					break;
				}
				case Statuses.Rejected:
				{
					failCallback?.Invoke(Error);
					resultPromise.Reject(Error);
					break;
				}
			}

			return resultPromise;
		}

		/// <summary>
		/// A null factory rejects the follow-on promise instead of throwing.
		/// </summary>
		private static void ExecuteFunc(Func<IPromise> successCallback, Promise resultPromise)
		{
			if (successCallback != null)
			{
				successCallback()
					.Then(resultPromise.Resolve, resultPromise.Reject);
			}
			else
			{
				resultPromise.Reject(new Exception("Invalid Next Promise"));
			}
		}

		private static void ExecuteFuncT<T>(Func<IPromise<T>> successCallback, Promise<T> resultPromise)
		{
			if (successCallback != null)
			{
				successCallback()
					.Then(resultPromise.Resolve, resultPromise.Reject);
			}
			else
			{
				resultPromise.Reject(new Exception("Invalid Next Promise"));
			}
		}

		/// <summary>
		/// Settling twice throws InvalidOperationException. Callbacks run while both locks are
		/// held, taken in the same order as in Reject.
		/// </summary>
		public void Resolve()
		{
			if (State != Statuses.Pending)
			{
				throw new InvalidOperationException();
			}

			lock (doneCallbacks)
			{
				lock (failCallbacks)
				{
					State = Statuses.Resolved;

					foreach (Delegate doneCallback in doneCallbacks)
					{
						(doneCallback as Action)?.Invoke();
					}

					Clear();
				}
			}
		}

		/// <summary>
		/// A second Reject on a Rejected promise is ignored and keeps the first error, so All and
		/// Sequence can forward more than one failure to the same result. Rejecting a Resolved
		/// promise throws.
		/// </summary>
		public void Reject(Exception ex)
		{
			if (State != Statuses.Pending)
			{
				if (State != Statuses.Rejected)
				{
					throw new InvalidOperationException();
				}

				return;
			}

			Error = ex;
			lock (doneCallbacks)
			{
				lock (failCallbacks)
				{
					State = Statuses.Rejected;

					foreach (Action<Exception> failCallback in failCallbacks)
					{
						failCallback(Error);
					}

					Clear();
				}
			}
		}

		private void Clear()
		{
			failCallbacks.Clear();
			doneCallbacks.Clear();
		}

		private static Action<Exception> RejectedCallback(Action<Exception> failCallback, IRejectable resultPromise)
		{
			Action<Exception> callback = exception =>
			{
				failCallback?.Invoke(exception);
				resultPromise.Reject(exception);
			};

			return callback;
		}

		public static IPromise Rejected(Exception ex)
		{
			var promise = new Promise();
			promise.Reject(ex);

			return promise;
		}

		public static IPromise Resolved()
		{
			var promise = new Promise();
			promise.Resolve();

			return promise;
		}

		/// <summary>
		/// remainingCount is shared by every success closure: with three inputs it goes 3, 2, 1, 0,
		/// and the third success resolves the result. An empty array resolves at once, and the
		/// first rejection rejects the result.
		/// </summary>
		public static IPromise All(params IPromise[] promises)
		{
			var resultPromise = new Promise();
			if (promises.Length == 0)
			{
				resultPromise.Resolve();
				return resultPromise;
			}

			var remainingCount = promises.Length;
			for (var i = 0; i < promises.Length; i++)
			{
				promises[i].Then
				(
					() =>
					{
						remainingCount--;
						if (remainingCount <= 0)
						{
							resultPromise.Resolve();
						}
					},
					error =>
					{
						resultPromise.Reject(error);
					}
				);
			}

			return resultPromise;
		}

		public static IPromise Sequence(params Func<IPromise>[] actions)
		{
			var resultPromise = new Promise();
			if (actions.Length == 0)
			{
				resultPromise.Resolve();
				return resultPromise;
			}

			ChainSequeceItem(actions, 0, resultPromise);

			return resultPromise;
		}

		/// <summary>
		/// Each factory is called only after the previous promise resolves. With three factories,
		/// index goes 0, 1, 2, and when it reaches 3 (Count) the result resolves. A null entry or a
		/// rejection stops the chain without calling later factories.
		/// </summary>
		private static void ChainSequeceItem(IReadOnlyList<Func<IPromise>> actions, int index, Promise resultPromise)
		{
			var action = actions[index];
			if (action == null)
			{
				resultPromise.Reject(new Exception("Invalid Function"));
				return;
			}


			action()
				.Then
				(
					() =>
					{
						index++;
						if (index < actions.Count)
						{
							ChainSequeceItem(actions, index, resultPromise);
						}
						else
						{
							resultPromise.Resolve();
						}
					}, resultPromise.Reject
				);
		}
	}
}
