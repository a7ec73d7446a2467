/*
 * Lets IPromise and IPromise<T> be awaited: the GetAwaiter extensions wrap the promise, and
 * IsCompleted is true once it is Resolved or Rejected. OnCompleted resumes the awaiting code on
 * either outcome. GetResult rethrows a stored rejection or, for the generic form, returns Result.
 */
using System;
using System.Runtime.CompilerServices;

namespace PELSALIA.AoK
{
	public class PromiseAwaiter : INotifyCompletion
	{
		private readonly IPromise _promise;
		private Exception _exception;

		public PromiseAwaiter(IPromise promise)
		{
			if(promise == null)
				throw new ArgumentNullException("promise");
			
			_promise = promise;
			// A rejection is stored by the awaiter's callback and rethrown from GetResult.
			_promise.Then(HandleResolved, HandleException);
		}

		void HandleResolved() { }
		void HandleException(Exception ex)
		{
			_exception = ex;
		}

		public PromiseAwaiter GetAwaiter()
		{
			return this;
		}

		/// <summary>
		/// True for a rejected promise too; in that case the constructor's Then has already stored
		/// the exception, so GetResult throws without waiting.
		/// </summary>
		public bool IsCompleted => _promise.State != Statuses.Pending;

		public void OnCompleted(Action continuation)
		{
			// The continuation resumes the awaiting method after the promise settles.
			_promise.Then(continuation, ex => continuation());
		}

		public void GetResult()
		{
			if(_exception != null)
				throw _exception;
		}
	}
	
	public class PromiseAwaiter<T> : INotifyCompletion
	{
		private readonly IPromise<T> _promise;
		private Exception _exception;

		public PromiseAwaiter(IPromise<T> promise)
		{
			if(promise == null)
				throw new ArgumentNullException("promise");
			
			_promise = promise;
			// Registered before any OnCompleted continuation. Promise<T> runs fail callbacks in
			// registration order, so the exception is stored before the awaiting code resumes.
			_promise.Then(HandleResolved, HandleException);
		}

		void HandleResolved(T result) { }
		void HandleException(Exception ex)
		{
			_exception = ex;
		}

		public PromiseAwaiter<T> GetAwaiter()
		{
			return this;
		}

		public bool IsCompleted => _promise.State != Statuses.Pending;

		public void OnCompleted(Action continuation)
		{
			_promise.Then(_ => continuation.Dispatch(), ex => continuation.Dispatch());
		}

		public T GetResult()
		{
			if(_exception != null)
				throw _exception;
			return _promise.Result;
		}
	}
	
	public static class PromiseAwaiterExtensions
	{
		public static PromiseAwaiter GetAwaiter(this IPromise promise)
		{
			return new PromiseAwaiter(promise);
		}
		
		public static PromiseAwaiter<T> GetAwaiter<T>(this IPromise<T> promise)
		{
			return new PromiseAwaiter<T>(promise);
		}
	}
}
