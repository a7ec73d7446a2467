// Stand-in for Unity's Animator, AnimatorStateInfo, StateMachineBehaviour and Animation: they hold parameters and the current state; nothing is animated.
// The Animator runs its controller's state machine (RuntimeAnimatorController data) each frame after Update: it
// enters the default state, takes a transition whose conditions hold (consuming its triggers), and calls the states'
// behaviours on enter, update and exit.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Path, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed;
        internal bool m_Loop;

        public int fullPathHash => m_Path;
        public int shortNameHash => m_Name;
        public int tagHash => m_Tag;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public bool loop => m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Name || h == m_Path; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
    }

    public sealed class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;
        private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        private readonly Dictionary<int, int> m_LayerState = new Dictionary<int, int>();
        private readonly Dictionary<int, float> m_LayerStateStart = new Dictionary<int, float>();

        private static readonly List<Animator> s_Running = new List<Animator>();
        private readonly HashSet<int> m_Triggers = new HashSet<int>();
        private AnimatorStateData m_State;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                if (m_Controller == value) return;
                m_Controller = value;
                m_State = null;
                if (value != null && !s_Running.Contains(this)) s_Running.Add(this);
            }
        }
        public float speed { get => m_Speed; set => m_Speed = value; }
        public bool isInitialized => m_Controller != null;
        public bool keepAnimatorControllerStateOnDisable { get; set; }

        // Unity hashes names with CRC-32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }

        /// <summary>
        /// Unity warns when a parameter name is unknown. Here a missing parameter, or one of
        /// another type, reads as default, and a setter creates any parameter it is given.
        /// </summary>
        private T Get<T>(int id) => m_Parameters.TryGetValue(id, out var v) && v is T t ? t : default;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) { m_Parameters[id] = true; m_Triggers.Add(id); }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) { m_Parameters[id] = false; m_Triggers.Remove(id); }
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => m_Parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => m_Parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => m_Parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>
        /// normalizedTime is ignored, and the state machine does not enter the state, so no
        /// behaviour is called. Unity starts that state at the given time.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int l = layer < 0 ? 0 : layer;
            m_LayerState[l] = stateNameHash;
            m_LayerStateStart[l] = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            m_LayerState.TryGetValue(layerIndex, out int state);
            m_LayerStateStart.TryGetValue(layerIndex, out float start);
            // length is always 1, and normalizedTime is the seconds since Play times speed, never
            // wrapped. fullPathHash is the same hash as shortNameHash, rather than the hash of the
            // layer-qualified path as in Unity.
            return new AnimatorStateInfo { m_Name = state, m_Path = state, m_Length = 1f, m_Speed = m_Speed, m_NormalizedTime = (Time.time - start) * m_Speed };
        }

        public void Rebind() { m_Parameters.Clear(); m_Triggers.Clear(); m_LayerState.Clear(); m_LayerStateStart.Clear(); m_State = null; }
        /// <summary>
        /// deltaTime is ignored: one state-machine tick runs, and no time is advanced as it is in
        /// Unity.
        /// </summary>
        public void Update(float deltaTime) => Tick();

        /// <summary>Runs the state machines of the enabled animators (called by the player loop after Update).</summary>
        internal static void TickAll()
        {
            foreach (var a in s_Running.ToArray())
            {
                if (a == null) s_Running.Remove(a);
                else if (a.isActiveAndEnabled) a.Tick();
            }
        }

        private void Tick()
        {
            var states = m_Controller?.states;
            if (states == null || states.Length == 0) return;
            if (m_State == null) { Enter(states[0]); return; }
            // Unity waits for exit time and blends over the transition duration. Here the
            // transition completes on the tick its conditions hold.
            var next = Pick(m_Controller.anyStateTransitions) ?? Pick(m_State.transitions);
            var info = GetCurrentAnimatorStateInfo(0);
            if (next == null)
            {
                foreach (var b in m_State.behaviours) b?.OnStateUpdate(this, info, 0);
                return;
            }
            foreach (var b in m_State.behaviours) b?.OnStateExit(this, info, 0);
            AnimatorStateData target = null;
            foreach (var st in states) if (st.name == next.destination) target = st;
            if (target == null) Debug.LogError($"Animator: no state '{next.destination}'");
            else Enter(target);
        }

        private void Enter(AnimatorStateData state)
        {
            m_State = state;
            Play(state.name, 0);
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var b in state.behaviours) b?.OnStateEnter(this, info, 0);
        }

        /// <summary>The first transition whose conditions all hold; its triggers are consumed.</summary>
        private AnimatorTransitionData Pick(AnimatorTransitionData[] transitions)
        {
            if (transitions == null) return null;
            foreach (var t in transitions)
            {
                bool holds = true;
                foreach (var c in t.conditions) holds &= Holds(c);
                if (!holds) continue;
                foreach (var c in t.conditions)
                {
                    int id = StringToHash(c.parameter);
                    if (c.mode == "If" && m_Triggers.Contains(id)) ResetTrigger(id);
                }
                return t;
            }
            return null;
        }

        private bool Holds(AnimatorConditionData c)
        {
            m_Parameters.TryGetValue(StringToHash(c.parameter), out var v);
            float n = v is int i ? i : v is float f ? f : 0f;
            switch (c.mode)
            {
                case "If": return v is true;
                case "IfNot": return !(v is true);
                case "Greater": return n > c.threshold;
                case "Less": return n < c.threshold;
                case "Equals": return n == c.threshold;
                case "NotEqual": return n != c.threshold;
                default: return false;
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        /// <summary>
        /// Never called here, because Tick only raises enter, update and exit.
        /// </summary>
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] private bool m_PlayAutomatically = true;
        private bool m_Playing;

        public bool playAutomatically { get => m_PlayAutomatically; set => m_PlayAutomatically = value; }
        public bool isPlaying => m_Playing;
        /// <summary>
        /// Always succeeds here. Unity returns false when there is no clip to play and clears
        /// isPlaying when the clip ends.
        /// </summary>
        public bool Play() { m_Playing = true; return true; }
        public bool Play(string animation) => Play();
        public void Stop() => m_Playing = false;
        public void Rewind() { }
    }
}
