// Stand-in for DOTween (DG.Tweening): tweens, sequences and the shortcut extensions the game calls.
// Tweens move their value from the value at startup to the end value over their duration, driven
// each frame by a hidden "[DOTween]" runner object, and call their callbacks; sequences run their
// tweens on one timeline (Append/Join/Insert/AppendInterval).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum PathType { Linear, CatmullRom, CubicBezier }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        internal float duration, delay, delayElapsed, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, playing = true, started, complete, initialized;
        internal object target;
        internal Sequence parent;
        internal float insertTime;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;

        /// <summary>Elapsed time of the tween, loops included, delay excluded.</summary>
        public float fullPosition { get => position; set => DoGoto(value, playing); }

        internal virtual float LoopDuration => duration;
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : LoopDuration * loops;
        internal virtual void Startup() { }
        internal abstract void ApplyAt(float loopPos, int loopIndex);
        internal virtual void ResetLoop() { }

        internal void Tick(float dt)
        {
            if (!active || !playing || complete) return;
            initialized = true;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            GotoFull(position + dt);
        }

        /// <summary>Moves to the time position (loops included), firing start, update and complete.</summary>
        internal void GotoFull(float to)
        {
            if (!active) return;
            initialized = true;
            float d = LoopDuration;
            if (to > FullDuration) to = FullDuration;
            if (to < 0) to = 0;
            if (!started) { started = true; Startup(); onStart?.Invoke(); }
            int newLoop = d > 0 ? (int)(to / d) : Math.Max(loops, 1);
            if (to < position && newLoop <= completedLoops) { completedLoops = newLoop; complete = false; ResetLoop(); }
            while (completedLoops < newLoop && (loops < 0 || completedLoops < loops))
            {
                ApplyAt(d, completedLoops);
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops) break;
                ResetLoop();
            }
            position = to;
            bool done = loops >= 0 && completedLoops >= loops;
            if (!done) ApplyAt(to - completedLoops * d, completedLoops);
            onUpdate?.Invoke();
            if (done && !complete)
            {
                complete = true;
                onComplete?.Invoke();
                if (parent == null) DoKill();
            }
        }

        internal void GotoEnd()
        {
            if (!active || complete) return;
            delayElapsed = delay;
            if (loops >= 0) { GotoFull(FullDuration); return; }
            if (!started) { started = true; Startup(); onStart?.Invoke(); }
            ApplyAt(LoopDuration, 0);
            complete = true;
            onComplete?.Invoke();
            if (parent == null) DoKill();
        }

        internal void DoKill(bool complete = false)
        {
            if (!active) return;
            if (complete) GotoEnd();
            if (!active) return;
            active = false;
            DOTween.tweens.Remove(this);
            if (this is Sequence s) foreach (Tween t in s.children) t.DoKill();
            onKill?.Invoke();
        }

        internal void DoGoto(float to, bool andPlay)
        {
            if (!active) return;
            delayElapsed = delay;
            GotoFull(to);
            playing = andPlay;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1;
            const float pi = Mathf.PI;
            switch (ease)
            {
                case Ease.InSine: return 1 - Mathf.Cos(t * pi / 2);
                case Ease.OutSine: return Mathf.Sin(t * pi / 2);
                case Ease.InOutSine: return -(Mathf.Cos(pi * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - Mathf.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 4) / 2;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1 - Mathf.Pow(1 - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16 * t * t * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 5) / 2;
                case Ease.InExpo: return t <= 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case Ease.InOutExpo: return t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - Mathf.Sqrt(1 - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (Mathf.Sqrt(1 - Mathf.Pow(-2 * t + 2, 2)) + 1) / 2;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * Mathf.Pow(t - 1, 3) + c1 * Mathf.Pow(t - 1, 2);
                case Ease.InOutBack: return t < 0.5f ? Mathf.Pow(2 * t, 2) * ((c2 + 1) * 2 * t - c2) / 2 : (Mathf.Pow(2 * t - 2, 2) * ((c2 + 1) * (t * 2 - 2) + c2) + 2) / 2;
                case Ease.InElastic: return t <= 0 ? 0 : t >= 1 ? 1 : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((t * 10 - 10.75f) * 2 * pi / 3);
                case Ease.OutElastic: return t <= 0 ? 0 : t >= 1 ? 1 : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * 2 * pi / 3) + 1;
                case Ease.InOutElastic: return t < 0.5f ? Evaluate(Ease.InElastic, 2 * t) / 2 : 0.5f + Evaluate(Ease.OutElastic, 2 * t - 1) / 2;
                case Ease.InBounce: return 1 - Evaluate(Ease.OutBounce, 1 - t);
                case Ease.OutBounce:
                    const float n = 7.5625f, dd = 2.75f;
                    if (t < 1 / dd) return n * t * t;
                    if (t < 2 / dd) return n * (t -= 1.5f / dd) * t + 0.75f;
                    if (t < 2.5f / dd) return n * (t -= 2.25f / dd) * t + 0.9375f;
                    return n * (t -= 2.625f / dd) * t + 0.984375f;
                case Ease.InOutBounce: return t < 0.5f ? (1 - Evaluate(Ease.OutBounce, 1 - 2 * t)) / 2 : (1 + Evaluate(Ease.OutBounce, 2 * t - 1)) / 2;
                // Flash, InFlash, OutFlash and InOutFlash fall through to linear here; DOTween
                // gives them their own flashing curves.
                default: return t;
            }
        }
    }

    /// <summary>A tween of one value: setup reads the start value at startup and gives the apply step.</summary>
    public class Tweener : Tween
    {
        private readonly Func<Action<float>> setup;
        private Action<float> apply;

        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = Math.Max(0, duration);
            this.setup = setup;
            DOTween.Add(this);
        }

        internal override void Startup() => apply = setup();

        internal override void ApplyAt(float loopPos, int loopIndex)
        {
            float t = duration > 0 ? Mathf.Clamp01(loopPos / duration) : 1;
            // Only Yoyo is handled here, so Incremental restarts like Restart, while DOTween adds
            // the full change again on each new loop.
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1 - t;
            apply?.Invoke(Evaluate(ease, t));
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        private float end, lastInsert;

        internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

        internal override float LoopDuration
        {
            get
            {
                float d = end;
                foreach (Tween t in children) d = Math.Max(d, t.insertTime + t.delay + t.FullDuration);
                return d;
            }
        }

        internal Sequence Add(float at, Tween t)
        {
            if (t == null || t.parent != null) return this;
            DOTween.tweens.Remove(t);
            t.parent = this;
            t.insertTime = lastInsert = at;
            children.Add(t);
            return this;
        }

        internal void AddInterval(float interval) => end = LoopDuration + interval;

        /// <summary>
        /// A sequence here ignores its own ease and loop type: the timeline always runs linearly
        /// and a Yoyo sequence restarts, whereas DOTween eases the whole timeline and plays Yoyo
        /// loops backwards.
        /// </summary>
        internal override void ApplyAt(float loopPos, int loopIndex)
        {
            foreach (Tween t in children.ToArray())
            {
                float local = loopPos - t.insertTime - t.delay;
                if (local >= 0 || t.started) t.GotoFull(local);
            }
        }

        internal override void ResetLoop()
        {
            foreach (Tween t in children) { t.position = 0; t.completedLoops = 0; t.complete = false; }
        }

        internal float LastInsert => lastInsert;
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        private static GameObject runner;

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            if (runner == null)
            {
                runner = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(runner);
                runner.AddComponent<DOTweenComponent>();
            }
        }

        /// <summary>Advances every running tween; a tween whose target was destroyed, or that throws, is killed.</summary>
        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.DoKill(); continue; }
                try { t.Tick(dt); }
                catch (Exception e) { Debug.LogWarning("DOTween: tween killed after an error in it: " + e); t.DoKill(); }
            }
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => new Tweener(null, duration, () => v => setter(Mathf.LerpUnclamped(startValue, endValue, v)));

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new Tweener(null, duration, () => { float s = getter(); return v => setter(Mathf.LerpUnclamped(s, endValue, v)); });

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
            => new Tweener(null, duration, () =>
            {
                float s = getter().a;
                return v => { Color c = getter(); c.a = Mathf.LerpUnclamped(s, endValue, v); setter(c); };
            });

        /// <summary>Kills every tween with this target; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            // Only each tween's target is compared here; DOTween also kills tweens whose id equals
            // the argument, and this stub has no SetId.
            foreach (Tween t in tweens.ToArray())
                if (t.active && Equals(t.target, targetOrId)) { t.DoKill(complete); n++; }
            return n;
        }

        public static void KillAll(bool complete = false)
        {
            foreach (Tween t in tweens.ToArray()) t.DoKill(complete);
        }
    }

    /// <summary>The hidden runner object that advances the tweens each frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);
    }

    /// <summary>Control and queries; like DOTween's, they accept a null tween.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
        public static void Goto(this Tween t, float to, bool andPlay = false) => t?.DoGoto(to, andPlay);
        public static void Complete(this Tween t) => t?.GotoEnd();
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.complete;
        public static bool IsInitialized(this Tween t) => t != null && t.active && t.initialized;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.complete;
        public static float Duration(this Tween t, bool includeLoops = true) => t == null ? 0 : includeLoops ? t.FullDuration : t.LoopDuration;
        public static float Delay(this Tween t) => t?.delay ?? 0;
        public static float Elapsed(this Tween t, bool includeLoops = true) => t == null ? 0 : includeLoops ? t.position : t.position - t.completedLoops * t.LoopDuration;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = Math.Max(0, delay); return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null && !t.started) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = false; return t; }

        public static Sequence Append(this Sequence s, Tween t) => s.Add(s.LoopDuration, t);
        public static Sequence Join(this Sequence s, Tween t) => s.Add(s.LastInsert, t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Add(atPosition, t);
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Vec3(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
            => new Tweener(target, duration, () => { Vector3 s = get(); return v => set(Vector3.LerpUnclamped(s, end, v)); });

        private static Tweener Vec2(object target, float duration, Func<Vector2> get, Action<Vector2> set, Vector2 end)
            => new Tweener(target, duration, () => { Vector2 s = get(); return v => set(Vector2.LerpUnclamped(s, end, v)); });

        private static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float end)
            => new Tweener(target, duration, () => { float s = get(); return v => set(Mathf.LerpUnclamped(s, end, v)); });

        private static Tweener Alpha(object target, float duration, Func<Color> get, Action<Color> set, float end)
            => new Tweener(target, duration, () =>
            {
                float s = get().a;
                return v => { Color c = get(); c.a = Mathf.LerpUnclamped(s, end, v); set(c); };
            });

        /// <summary>Punch (oscillate around the start, decaying) or shake (random decaying offsets); ends back at the start.</summary>
        private static Tweener Vibrate(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 strength, int vibrato, bool shake)
            => new Tweener(target, duration, () =>
            {
                Vector3 s = get();
                return v =>
                {
                    float decay = 1 - v;
                    Vector3 offset = shake
                        ? new Vector3(UnityEngine.Random.Range(-1f, 1f) * strength.x, UnityEngine.Random.Range(-1f, 1f) * strength.y, UnityEngine.Random.Range(-1f, 1f) * strength.z)
                        : strength * Mathf.Sin(v * vibrato * Mathf.PI);
                    set(v >= 1 ? s : s + offset * decay);
                };
            }).SetEase(Ease.Linear);

        /// <summary>
        /// snapping is ignored by this and the other shortcuts here; DOTween rounds the tweened
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => Vec3(t, duration, () => t.position, v => t.position = v, endValue);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => Vec3(t, duration, () => t.localPosition, v => t.localPosition = v, endValue);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => Vec3(t, duration, () => t.localScale, v => t.localScale = v, endValue);
        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => DOScale(t, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
            => Float(t, duration, () => t.localScale.x, v => { Vector3 s = t.localScale; s.x = v; t.localScale = s; }, endValue);

        /// <summary>Rotates along the shortest way to the euler angles (RotateMode.Fast).</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => new Tweener(t, duration, () =>
            {
                Vector3 s = t.eulerAngles;
                // For every mode but Fast the rotation goes straight from the start angles to
                // endValue; DOTween's WorldAxisAdd and LocalAxisAdd instead add endValue to the
                // current rotation.
                Vector3 delta = mode == RotateMode.Fast
                    ? new Vector3(Mathf.DeltaAngle(s.x, endValue.x), Mathf.DeltaAngle(s.y, endValue.y), Mathf.DeltaAngle(s.z, endValue.z))
                    : endValue - s;
                return v => t.rotation = Quaternion.Euler(s + delta * v);
            });

        /// <summary>
        /// elasticity is ignored, so the punch swings as far past the start as toward it, which
        /// DOTween does only with elasticity 1.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => Vibrate(t, duration, () => t.localScale, v => t.localScale = v, punch, vibrato, false);
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => Vibrate(t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v, punch, vibrato, false);
        /// <summary>
        /// randomness and fadeOut are ignored here: offsets are random per axis on every frame and
        /// always fade out, whereas DOTween with fadeOut false keeps full strength to the end.
        /// </summary>
        public static Tweener DOShakeScale(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => Vibrate(t, duration, () => t.localScale, v => t.localScale = v, strength, vibrato, true);
        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => DOShakeScale(t, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => Vibrate(t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v, strength, vibrato, true);
        public static Tweener DOShakeRotation(this Transform t, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => DOShakeRotation(t, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);

        /// <summary>Moves to endValue in numJumps arcs of jumpPower height (a Sequence, as in DOTween).</summary>
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Sequence s = DOTween.Sequence();
            int jumps = Math.Max(1, numJumps);
            s.Append(new Tweener(t, duration, () =>
            {
                Vector3 start = t.localPosition;
                return v =>
                {
                    Vector3 p = Vector3.LerpUnclamped(start, endValue, v);
                    p.y += jumpPower * Mathf.Abs(Mathf.Sin(v * jumps * Mathf.PI));
                    t.localPosition = p;
                };
            }).SetEase(Ease.Linear));
            s.target = t;
            return s;
        }

        /// <summary>Moves through the waypoints from the current position at constant speed (segments are straight).</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
            => new Tweener(t, duration, () =>
            {
                // pathType, pathMode, resolution and gizmoColor are ignored here, so the path is
                // always straight segments; DOTween builds curves for CatmullRom and CubicBezier.
                var points = new List<Vector3> { t.position };
                points.AddRange(path ?? new Vector3[0]);
                var lengths = new float[points.Count];
                for (int i = 1; i < points.Count; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
                float total = lengths[lengths.Length - 1];
                return v =>
                {
                    if (points.Count == 1 || total <= 0) { t.position = points[points.Count - 1]; return; }
                    float d = v * total;
                    int i = 1;
                    while (i < points.Count - 1 && lengths[i] < d) i++;
                    float seg = lengths[i] - lengths[i - 1];
                    t.position = Vector3.LerpUnclamped(points[i - 1], points[i], seg > 0 ? (d - lengths[i - 1]) / seg : 1);
                };
            }).SetEase(Ease.Linear);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
            => Vec2(t, duration, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue);
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
            => Float(t, duration, () => t.anchoredPosition.x, v => { Vector2 p = t.anchoredPosition; p.x = v; t.anchoredPosition = p; }, endValue);
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
            => Float(t, duration, () => t.anchoredPosition.y, v => { Vector2 p = t.anchoredPosition; p.y = v; t.anchoredPosition = p; }, endValue);
        public static Tweener DOPunchAnchorPos(this RectTransform t, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
            => Vibrate(t, duration, () => t.anchoredPosition, v => t.anchoredPosition = v, punch, vibrato, false);
        public static Tweener DOShakeAnchorPos(this RectTransform t, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => Vibrate(t, duration, () => t.anchoredPosition, v => t.anchoredPosition = v, strength, vibrato, true);
        public static Tweener DOShakeAnchorPos(this RectTransform t, float duration, float strength = 100, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => DOShakeAnchorPos(t, duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);

        public static Tweener DOFade(this CanvasGroup c, float endValue, float duration)
            => Float(c, duration, () => c.alpha, v => c.alpha = v, endValue);
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
            => Alpha(g, duration, () => g.color, v => g.color = v, endValue);
        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
            => new Tweener(g, duration, () => { Color s = g.color; return v => g.color = Color.LerpUnclamped(s, endValue, v); });
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
            => Alpha(r, duration, () => r.color, v => r.color = v, endValue);
        public static Tweener DOFade(this AudioSource a, float endValue, float duration)
            => Float(a, duration, () => a.volume, v => a.volume = v, endValue);

        /// <summary>Kills the tweens that target this component.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
