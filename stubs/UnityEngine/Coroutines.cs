// Stand-in for Unity's coroutine and yield types (Coroutine, WaitForSeconds, WaitUntil, AsyncOperation, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>A running coroutine: a stack of enumerators driven by the player loop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;          // what the top of the stack waits on
        internal float m_WaitUntil;
        internal int m_WaitFrame;
        internal bool m_Done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_End = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_End < 0f) m_End = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_End) return true;
                m_End = -1f; return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>An operation finishing on the loop; coroutines waiting on it resume when isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;
        Action<AsyncOperation> m_Completed;
        internal Func<bool> m_Poll;   // optional: checked each frame, completes the operation when true
        public bool isDone { get { if (!m_IsDone && m_Poll != null && m_Poll()) InvokeCompletion(); return m_IsDone; } }
        /// <summary>
        /// In this stub, progress is only ever 0 or 1. Unity reports fractional progress while an
        /// operation runs.
        /// </summary>
        public float progress => m_IsDone ? 1f : 0f;
        public int priority { get; set; }
        /// <summary>
        /// Nothing here reads this value. In Unity, a scene load with allowSceneActivation false
        /// stops at progress 0.9, and isDone stays false until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (m_IsDone) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        /// <summary>Lets async code await the operation; the continuation runs on the loop.</summary>
        public Awaiter GetAwaiter() => new Awaiter(this);
        public readonly struct Awaiter : INotifyCompletion
        {
            readonly AsyncOperation m_Op;
            public Awaiter(AsyncOperation op) { m_Op = op; }
            public bool IsCompleted => m_Op.isDone;
            public void OnCompleted(Action continuation) => m_Op.completed += _ => continuation();
            public void GetResult() { }
        }
        internal void InvokeCompletion()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            var c = m_Completed; m_Completed = null;
            if (c != null) foreach (Action<AsyncOperation> h in c.GetInvocationList()) Engine.Safe(() => h(this));
        }
    }
}
