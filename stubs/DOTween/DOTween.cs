// Stand-in for DOTween (DG.Tweening, outside code): tweens, sequences and delayed calls run in game time on the
// engine stand-in's frame loop, written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// This stub has only four eases, while DOTween defines many more, such as InOutSine or
    /// OutBounce; any of them would need a case in Evaluate.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        OutBack
    }

    public abstract class Tween
    {
        internal float Delay;
        internal Ease EaseType = Ease.OutQuad;
        internal bool IsRelative;
        internal bool IgnoreTimeScale;
        internal TweenCallback OnCompleteCallback;
        internal Sequence Parent;
        internal bool Killed;
        internal bool Completed;
        internal Object Target;
        internal float Elapsed;

        internal bool TargetGone { get { return !ReferenceEquals(Target, null) && Target == null; } }

        internal abstract float FullDuration { get; }

        // Moves this tween to `time` seconds after its start (delay included); true once it has completed.
        internal abstract bool GoTo(float time);

        // Jumps to the end, runs what was not run yet and fires OnComplete.
        internal void Finish()
        {
            if (Killed || Completed)
            {
                return;
            }
            GoTo(Math.Max(FullDuration, Elapsed));
        }

        protected void FireComplete()
        {
            Completed = true;
            DOTween.Call(OnCompleteCallback);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value of type T through a getter and a setter; the start value is read when the delay has passed.
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly Func<T, T, T> _add;
        private readonly float _duration;
        private T _start;
        private T _end;
        private bool _started;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            _getter = getter;
            _setter = setter;
            _end = end;
            _duration = duration;
            _lerp = lerp;
            _add = add;
        }

        internal override float FullDuration { get { return Delay + _duration; } }

        internal override bool GoTo(float time)
        {
            Elapsed = time;
            if (time < Delay)
            {
                return false;
            }
            if (!_started)
            {
                _started = true;
                _start = _getter();
                if (IsRelative)
                {
                    _end = _add(_start, _end);
                }
            }
            float t = _duration <= 0f ? 1f : Math.Min(1f, (time - Delay) / _duration);
            _setter(t >= 1f ? _lerp(_start, _end, 1f) : _lerp(_start, _end, DOTween.Evaluate(EaseType, t)));
            if (t >= 1f)
            {
                FireComplete();
                return true;
            }
            return false;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _children = new List<KeyValuePair<float, Tween>>();
        private float _duration;

        internal Sequence()
        {
            EaseType = Ease.Linear;
        }

        internal float Duration { get { return _duration; } }

        internal override float FullDuration { get { return Delay + _duration; } }

        internal void Add(float atPosition, Tween tween)
        {
            DOTween.Running.Remove(tween);
            tween.Parent = this;
            _children.Add(new KeyValuePair<float, Tween>(atPosition, tween));
            _duration = Math.Max(_duration, atPosition + tween.FullDuration);
        }

        internal void KillChildren()
        {
            foreach (KeyValuePair<float, Tween> child in _children)
            {
                child.Value.Killed = true;
            }
        }

        internal override bool GoTo(float time)
        {
            Elapsed = time;
            float local = time - Delay;
            foreach (KeyValuePair<float, Tween> child in _children)
            {
                if (Killed)
                {
                    return true;
                }
                Tween tween = child.Value;
                if (tween.Killed || tween.Completed || local < child.Key)
                {
                    continue;
                }
                if (tween.TargetGone)
                {
                    tween.Killed = true;
                    continue;
                }
                tween.GoTo(local - child.Key);
            }
            if (!Killed && local >= _duration)
            {
                FireComplete();
                return true;
            }
            return false;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Running = new List<Tween>();

        public static Sequence Sequence()
        {
            return Start(new Sequence());
        }

        /// <summary>
        /// This stub only has To overloads for float and Color getters, while DOTween also has them
        /// for int, Vector2, Vector3, Quaternion and other types.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Start(new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Start(new ValueTweener<Color>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b));
        }

        // Kills the running tweens of that target (the component a shortcut was called on); returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            // Tweens are matched only by Target, compared by reference, so an id given to a tween
            // is never found here, unlike DOTween.Kill, which matches a tween by its target or by
            // its id.
            List<Tween> matching = Running.FindAll(t => !t.Killed && !ReferenceEquals(t.Target, null) && ReferenceEquals(t.Target, targetOrId));
            foreach (Tween tween in matching)
            {
                tween.Kill(complete);
            }
            return matching.Count;
        }

        // Kills every tween (used when the host resets the scene between tests).
        public static int KillAll(bool complete = false)
        {
            List<Tween> all = new List<Tween>(Running);
            foreach (Tween tween in all)
            {
                tween.Kill(complete);
            }
            Running.Clear();
            return all.Count;
        }

        internal static T Start<T>(T tween) where T : Tween
        {
            Running.Add(tween);
            Host.OnFrame -= Tick;
            Host.OnFrame += Tick;
            return tween;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.OutBack:
                    const float s = 1.70158f;
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                default:
                    return t;
            }
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // One frame: every running top-level tween moves on by the frame's (scaled or unscaled) time.
        private static void Tick()
        {
            foreach (Tween tween in Running.ToArray())
            {
                if (!tween.Killed && tween.TargetGone)
                {
                    tween.Killed = true;
                }
                if (tween.Killed || tween.Completed)
                {
                    Running.Remove(tween);
                    continue;
                }
                float dt = tween.IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                if (tween.GoTo(tween.Elapsed + dt))
                {
                    Running.Remove(tween);
                }
            }
            if (Running.Count == 0)
            {
                Host.OnFrame -= Tick;
            }
        }
    }
}
