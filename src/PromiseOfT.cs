/*
 * Promise carrying a result of type T: callbacks given to Then are queued while Pending and run at
 * once after settling. Resolve stores the result before changing the state and passing the result
 * to queued callbacks. The chaining Then returns a new promise that follows the one the factory
 * produces, while All and Sequence gather results into a List<T>.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace PELSALIA.AoK
{
	public class Promise<T> : IPromise<T>, IRejectable, IPromiseStatus
	{
		/// <summary>
		/// Holds Action&lt;T&gt; entries from Then; Resolve also accepts plain Action entries and
		/// skips any other delegate type.
		/// </summary>
		private readonly List<Delegate> doneCallbacks = new List<Delegate>();
		private readonly List<Action<Exception>> failCallbacks = new List<Action<Exception>>();

		public Promise()
		{
			State = Statuses.Pending;
		}

		public Statuses State { get; private set; }

		/// <summary>
		///     The exception responsible for a Rejected Promise
		/// </summary>
		private Exception Error { get; set; }
		
		public T Result { get; private set; }

		/// <summary>
		/// Returns this promise. A success callback is dropped once the promise is Rejected, and a
		/// fail callback once it is Resolved.
		/// </summary>
		public IPromise<T> Then(Action<T> successCallback, Action<Exception> failCallback = null)
		{
			lock (doneCallbacks)
			{
				if (successCallback != null)
				{
					if(State == Statuses.Resolved)
					{
						successCallback(Result);
					}
					
					if (State == Statuses.Pending)
					{
						doneCallbacks.Add(successCallback);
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
		/// The factory takes no argument, so this promise's result is not passed to it. A Rejected
		/// promise rejects the returned one with the same error without calling the factory.
		/// </summary>
		public IPromise<T> Then(Func<IPromise<T>> successCallback, Action<Exception> failCallback)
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
					Then(obj => ExecuteFuncT(successCallback, resultPromise), RejectedCallback(failCallback, resultPromise));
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

		private static void ExecuteFuncT<TU>(Func<IPromise<TU>> successCallback, Promise<TU> resultPromise)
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

		public void Resolve(T result)
		{
			if (State != Statuses.Pending)
			{
				throw new InvalidOperationException();
			}

			// Set before State changes, so every callback run below and any later reader of Result
			// see the value.
			Result = result;

			lock (doneCallbacks)
			{
				lock (failCallbacks)
				{
					State = Statuses.Resolved;

					foreach (Delegate doneCallback in doneCallbacks)
					{
						switch (doneCallback)
						{
							case Action action:
								action();
								break;
							case Action<T> action:
								action(Result);
								break;
						}
					}

					Clear();
				}
			}
		}

		/// <summary>
		/// Ignored if already Rejected, which keeps the first error; throws only if already
		/// Resolved.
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

		/// <summary>
		/// Drops queued callbacks without settling the promise.
		/// </summary>
		public void Clear()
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

		/// <summary>
		/// Results are appended in the order the inputs resolve, not their array order: if the
		/// second input resolves first, its value is at index 0. The first rejection rejects the
		/// list promise.
		/// </summary>
		public static IPromise<List<T>> All(params IPromise<T>[] promises)
		{
			var resultPromise = new Promise<List<T>>();
			var results = new List<T>();
			
			if (promises.Length == 0)
			{
				resultPromise.Resolve(results);
				return resultPromise;
			}

			var remainingCount = promises.Length;
			for (var i = 0; i < promises.Length; i++)
			{
				promises[i].Then
				(
					obj =>
					{
						remainingCount--;
						results.Add(obj);
						if (remainingCount <= 0)
						{
							resultPromise.Resolve(results);
						}
					},
					resultPromise.Reject
				);
			}

			return resultPromise;
		}

		public static IPromise<List<T>> Sequence(params Func<IPromise<T>>[] actions)
		{
			var resultPromise = new Promise<List<T>>();
			var results = new List<T>();
			
			if (actions.Length == 0)
			{
				resultPromise.Resolve(results);
				return resultPromise;
			}

			ChainSequeceItem(actions, 0, resultPromise, results);

			return resultPromise;
		}

		/// <summary>
		/// Each factory starts only after the previous one resolves, so results follow the array
		/// order. A null entry or a rejection stops the chain.
		/// </summary>
		private static void ChainSequeceItem(IReadOnlyList<Func<IPromise<T>>> actions, int index, Promise<List<T>> resultPromise, List<T> results)
		{
			if (actions[index] == null)
			{
				resultPromise.Reject(new Exception("Invalid Function"));
				return;
			}

			actions[index]()
				.Then
				(
					obj =>
					{
						index++;
						results.Add(obj);
						if (index < actions.Count)
						{
							ChainSequeceItem(actions, index, resultPromise, results);
						}
						else
						{
							resultPromise.Resolve(results);
						}
					}, resultPromise.Reject
				);
		}
	}
}
