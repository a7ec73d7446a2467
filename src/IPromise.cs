/*
 * Promise contracts: untyped and typed promises both report a state and chain callbacks through
 * Then, which returns a promise so calls can be chained. The Func overloads continue with the
 * promise their callback returns, and typed promises also expose Result and Clear.
 */
using System;

namespace PELSALIA.AoK
{
  public interface IPromise : IPromiseStatus
  {
      IPromise Then(Action successCallback, Action<Exception> failCallback = null);
      /// <summary>
      /// failCallback is required here, so a call with a single argument can only match the Action
      /// overload above.
      /// </summary>
      IPromise Then(Func<IPromise> successCallback, Action<Exception> failCallback);
      /// <summary>
      /// Switches a chain from an untyped promise to a typed one, using the typed promise the
      /// callback returns.
      /// </summary>
      IPromise<T> Then<T>(Func<IPromise<T>> successCallback, Action<Exception> failCallback);
  }
	
	public interface IPromiseStatus
	{
		Statuses State { get; }
	}

	public interface IPromise<T> : IPromiseStatus
  {
    IPromise<T> Then(Action<T> successCallback, Action<Exception> failCallback = null);
    IPromise<T> Then(Func<IPromise<T>> successCallback, Action<Exception> failCallback);
    T Result { get; }
    void Clear();
  }
}
