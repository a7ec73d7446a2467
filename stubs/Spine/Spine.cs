// Stand-in for the Spine runtime and spine-unity (Spine, Spine.Unity): skeleton components that hold
// their animation state and colour and draw nothing. An animation has no data here, so each one
// lasts one second: a track entry completes (and fires Complete) after its delay plus that second,
// scaled by its time scale, and a looping entry completes again every second.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public const float DefaultDuration = 1f;
        public Animation(string name, float duration = DefaultDuration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
        public override string ToString() => Name;
    }

    public class Skeleton
    {
        public float R = 1, G = 1, B = 1, A = 1;
        public float ScaleX = 1, ScaleY = 1;
        public float X, Y;
    }

    public class TrackEntry
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TimeScale { get; set; } = 1;
        public float TrackTime { get; set; }
        public float AnimationEnd => Animation?.Duration ?? 0;
        /// <summary>True once the entry played its animation to the end at least once.</summary>
        public bool IsComplete => TrackTime >= AnimationEnd;
        public TrackEntry Next { get; internal set; }
        internal int completions;

        public event TrackEntryDelegate Start, End, Complete;

        internal void OnStart() => Start?.Invoke(this);
        internal void OnEnd() => End?.Invoke(this);
        internal void OnComplete() => Complete?.Invoke(this);
        public override string ToString() => Animation?.Name ?? "<none>";
    }

    /// <summary>Tracks of entries, advanced by Update; queued entries (AddAnimation) follow when the current one completes.</summary>
    public class AnimationState
    {
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();
        public float TimeScale { get; set; } = 1;

        public event TrackEntry.TrackEntryDelegate Start, End, Complete;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;

        /// <summary>
        /// Any name gives a new one-second animation here, while Spine looks the name up in the
        /// skeleton data and throws an ArgumentException when no animation has it.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) => SetAnimation(trackIndex, new Animation(animationName), loop);

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            TrackEntry old = tracks[trackIndex];
            if (old != null) EndEntry(old);
            var entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
            tracks[trackIndex] = entry;
            entry.OnStart();
            Start?.Invoke(entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) => AddAnimation(trackIndex, new Animation(animationName), loop, delay);

        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                TrackEntry e = SetAnimation(trackIndex, animation, loop);
                e.Delay = delay;
                return e;
            }
            while (last.Next != null) last = last.Next;
            // In this stub a queued entry takes over only once the one before reaches its
            // animation end, and then waits out its delay. In Spine the delay is counted on the
            // previous entry's track time, and a delay of zero or less is worked out from that
            // entry's end.
            var entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop, Delay = delay };
            last.Next = entry;
            return entry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
            tracks.Clear();
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry e = GetCurrent(trackIndex);
            if (e == null) return;
            tracks[trackIndex] = null;
            EndEntry(e);
        }

        private void EndEntry(TrackEntry e)
        {
            e.OnEnd();
            End?.Invoke(e);
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry e = tracks[i];
                if (e == null) continue;
                float dt = delta * TimeScale * e.TimeScale;
                if (e.Delay > 0)
                {
                    e.Delay -= dt;
                    if (e.Delay > 0) continue;
                    dt = -e.Delay;
                    e.Delay = 0;
                }
                e.TrackTime += dt;
                float end = Math.Max(e.AnimationEnd, 0.0001f);
                int completions = e.Loop ? (int)(e.TrackTime / end) : e.TrackTime >= end ? 1 : 0;
                if (completions > e.completions)
                {
                    e.completions = completions;
                    e.OnComplete();
                    if (tracks.Count > i && tracks[i] == e) Complete?.Invoke(e);
                }
                if (tracks.Count > i && tracks[i] == e && e.Next != null && e.TrackTime >= end)
                {
                    TrackEntry next = e.Next;
                    EndEntry(e);
                    tracks[i] = next;
                    next.OnStart();
                    Start?.Invoke(next);
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public interface ISkeletonComponent
    {
        Skeleton Skeleton { get; }
    }

    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }

    public static class SkeletonExtensions
    {
        public static Color GetColor(this Skeleton s) => new Color(s.R, s.G, s.B, s.A);
        public static void SetColor(this Skeleton s, Color c) { s.R = c.r; s.G = c.g; s.B = c.b; s.A = c.a; }
    }

    /// <summary>Marks a string field as a Spine animation name (inspector only).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : PropertyAttribute
    {
        public string dataField;
        public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.dataField = dataField;
        }
    }

    public class SkeletonDataAsset : ScriptableObject { }

    /// <summary>A named animation of a skeleton, as an asset.</summary>
    public class AnimationReferenceAsset : ScriptableObject
    {
        [SerializeField] protected string animationName;
        private Animation animation;
        public Animation Animation => animation ??= new Animation(string.IsNullOrEmpty(animationName) ? name : animationName);
        public static implicit operator Animation(AnimationReferenceAsset asset) => asset?.Animation;
    }

    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public bool initialFlipX, initialFlipY;
        [NonSerialized] public Skeleton skeleton;
        [NonSerialized] public bool valid;

        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

        public virtual void Initialize(bool overwrite, bool quiet = false)
        {
            if (valid && !overwrite) return;
            // A skeleton is made here even with no skeletonDataAsset, and initialSkinName is
            // ignored. spine-unity leaves the renderer invalid, with no skeleton, when the asset
            // is missing.
            skeleton = new Skeleton { ScaleX = initialFlipX ? -1 : 1, ScaleY = initialFlipY ? -1 : 1 };
            valid = true;
        }

        public virtual void ClearState() { }

        public virtual void Awake() => Initialize(false);
    }

    public class SkeletonAnimation : SkeletonRenderer, IAnimationStateComponent
    {
        [NonSerialized] public AnimationState state;
        public string AnimationName;
        public bool loop;
        public float timeScale = 1;

        public AnimationState AnimationState { get { Initialize(false); return state; } }

        public override void Initialize(bool overwrite, bool quiet = false)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite, quiet);
            state = new AnimationState();
            if (!string.IsNullOrEmpty(AnimationName)) state.SetAnimation(0, AnimationName, loop);
        }

        public override void ClearState() => state?.ClearTracks();

        public virtual void Update()
        {
            if (valid) state.Update(Time.deltaTime * timeScale);
        }
    }

    public class SkeletonGraphic : MonoBehaviour, ISkeletonComponent, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1;
        private Skeleton skeleton;
        private AnimationState state;

        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
        public AnimationState AnimationState { get { Initialize(false); return state; } }

        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            skeleton = new Skeleton();
            state = new AnimationState();
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop);
        }

        public virtual void Update()
        {
            if (skeleton != null) state.Update(Time.deltaTime * timeScale);
        }
    }
}
