// Stand-in for NodeCanvas / ParadoxNotion (NodeCanvas.Framework, ParadoxNotion.Design): the task
// base classes the game's actions and conditions derive from, blackboard parameters, and
// ActionListPlayer, a graph runner that executes a list of tasks in order on the player loop:
// an action runs until it calls EndAction, a condition waits until its check passes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute { public readonly string category; public CategoryAttribute(string category) { this.category = category; } }

    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute { public readonly string description; public DescriptionAttribute(string description) { this.description = description; } }

    [AttributeUsage(AttributeTargets.Class)]
    public class NameAttribute : Attribute { public readonly string name; public NameAttribute(string name) { this.name = name; } }
}

namespace NodeCanvas.Framework
{
    /// <summary>A task parameter: holds its value (the blackboard variable binding of NodeCanvas is not needed here).</summary>
    [Serializable]
    public class BBParameter<T>
    {
        [SerializeField] private T _value;
        public BBParameter() { }
        public BBParameter(T value) { _value = value; }
        public T value { get => _value; set => _value = value; }
        public bool isNull => _value == null;
        public static implicit operator BBParameter<T>(T value) => new BBParameter<T>(value);
        public override string ToString() => _value?.ToString() ?? "null";
    }

    public enum Status { Failure = 0, Success = 1, Running = 2, Resting = 3 }

    [Serializable]
    public abstract class NodeTask
    {
        /// <summary>The object the task acts on; when unset the runner's own GameObject is the agent.</summary>
        public Component overrideAgent;
        private Component _agent;
        private bool initialized;

        public Component agent => _agent;
        public virtual Type agentType => typeof(Component);
        public string name => GetType().Name;
        /// <summary>A short text of what the task does (shown in the graph editor).</summary>
        protected virtual string info => name;

        protected virtual string OnInit() => null;

        /// <summary>Sets the agent (a component of agentType found on the given object) and runs OnInit once.</summary>
        internal bool Set(Component owner)
        {
            Component a = overrideAgent != null ? overrideAgent : owner;
            if (a != null && !agentType.IsInstanceOfType(a)) a = a.GetComponent(agentType);
            if (a == null && agentType != typeof(Component))
            {
                Debug.LogError($"Task {name}: no agent of type {agentType.Name}");
                return false;
            }
            _agent = a;
            if (initialized) return true;
            initialized = true;
            string error = OnInit();
            if (error != null) { Debug.LogError($"Task {name}: {error}"); return false; }
            return true;
        }
    }

    public abstract class ActionTask : NodeTask
    {
        private Status status = Status.Resting;
        private float startTime;

        public bool isRunning => status == Status.Running;
        public float elapsedTime => isRunning ? Time.time - startTime : 0;

        protected virtual void OnExecute() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnStop() { }

        /// <summary>Starts the action (or updates it while it runs) and returns its status.</summary>
        public Status Execute(Component owner)
        {
            if (status == Status.Running) { OnUpdate(); return status; }
            if (status != Status.Resting) return status;
            if (!Set(owner)) return status = Status.Failure;
            status = Status.Running;
            startTime = Time.time;
            OnExecute();
            return status;
        }

        protected void EndAction(bool success = true)
        {
            if (status != Status.Running) return;
            status = success ? Status.Success : Status.Failure;
            OnStop();
        }

        internal void Reset() { if (status != Status.Running) status = Status.Resting; }
    }

    public abstract class ActionTask<T> : ActionTask where T : class
    {
        public override Type agentType => typeof(T);
        public new T agent => base.agent as T;
    }

    public abstract class ConditionTask : NodeTask
    {
        public bool invert;
        protected virtual bool OnCheck() => true;

        public bool CheckCondition(Component owner) => Set(owner) && OnCheck() != invert;
    }

    public abstract class ConditionTask<T> : ConditionTask where T : class
    {
        public override Type agentType => typeof(T);
        public new T agent => base.agent as T;
    }

    /// <summary>
    /// Runs its tasks one after another, starting before its first frame (playOnAwake) or on Play: each action
    /// until it ends (a failed one stops the list), each condition until it is true.
    /// </summary>
    public class ActionListPlayer : MonoBehaviour
    {
        [SerializeReference] public List<NodeTask> tasks = new List<NodeTask>();
        public bool playOnAwake = true;
        private int current = -1;
        private Action<bool> callback;

        public bool isRunning => current >= 0;

        public void Play(Action<bool> onFinish = null)
        {
            callback = onFinish;
            foreach (NodeTask t in tasks) (t as ActionTask)?.Reset();
            current = 0;
            Step();
        }

        public void Stop() => current = -1;

        private void Start() { if (playOnAwake && current < 0) Play(); }

        private void Update() { if (current >= 0) Step(); }

        private void Step()
        {
            while (current >= 0 && current < tasks.Count)
            {
                NodeTask task = tasks[current];
                if (task is ActionTask action)
                {
                    Status s = action.Execute(this);
                    if (s == Status.Running) return;
                    if (s == Status.Failure) { Finish(false); return; }
                }
                else if (task is ConditionTask condition && !condition.CheckCondition(this)) return;
                if (current >= 0) current++;
            }
            if (current >= 0) Finish(true);
        }

        private void Finish(bool success)
        {
            current = -1;
            callback?.Invoke(success);
        }
    }
}
