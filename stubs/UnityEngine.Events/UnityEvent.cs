// Stand-in for Unity's UnityEvent and UnityAction: listeners added at run time are kept and invoked in order. A no-argument
// UnityEvent also runs its persistent calls (set in the editor; in a view's JSON:
// "m_OnClick": {"m_PersistentCalls": {"m_Calls": [{"m_Target": "<path>", "m_MethodName": "OnRetryClicked"}]}}),
// before the run-time listeners, as Unity does. A GameObject target calls the method on its first component that has it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> m_Calls;
        [SerializeField] private PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();

        private List<Delegate> Calls => m_Calls ??= new List<Delegate>();
        protected void Add(Delegate call) { if (call != null) Calls.Add(call); }
        protected void Remove(Delegate call) => Calls.Remove(call);
        // A copy, so listeners may add or remove listeners while the event runs.
        protected Delegate[] Snapshot() => Calls.ToArray();

        public void RemoveAllListeners() => Calls.Clear();
        public int GetPersistentEventCount() => m_PersistentCalls?.m_Calls?.Count ?? 0;

        protected void InvokePersistent()
        {
            if (m_PersistentCalls?.m_Calls == null) return;
            foreach (var call in m_PersistentCalls.m_Calls.ToArray()) call.Invoke();
        }
        internal int ListenerCount => Calls.Count;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { InvokePersistent(); foreach (var d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (var d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    internal class PersistentCallGroup
    {
        [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();
    }

    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;

        internal void Invoke()
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            IEnumerable<Object> targets = m_Target is GameObject go ? go.GetComponents<Component>() : new[] { m_Target };
            foreach (var target in targets)
            {
                var method = target.GetType().GetMethod(m_MethodName, flags, null, Type.EmptyTypes, null);
                if (method == null) continue;
                method.Invoke(target, null);
                return;
            }
            Debug.LogError($"UnityEvent: no method {m_MethodName}() on {m_Target.name}");
        }
    }
}
