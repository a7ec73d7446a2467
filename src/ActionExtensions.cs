/*
 * Extension methods that call an Action with zero to four arguments only when it is not null, so
 * an event can be raised without first checking for subscribers.
 */
using System;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Null-safe invocation of events and callbacks: a delegate with no subscriber is skipped.
    /// </summary>
    public static class ActionExtensions
    {
        public static void Dispatch(this Action action)
        {
            // An event with no subscribers is null, and then the call does nothing. Otherwise
            // every delegate in its invocation list runs.
            action?.Invoke();
        }

        public static void Dispatch<T>(this Action<T> action, T arg)
        {
            action?.Invoke(arg);
        }

        public static void Dispatch<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            action?.Invoke(arg1, arg2);
        }

        public static void Dispatch<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            action?.Invoke(arg1, arg2, arg3);
        }

        public static void Dispatch<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            action?.Invoke(arg1, arg2, arg3, arg4);
        }
    }
}
