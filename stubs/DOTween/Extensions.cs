// Stand-in for DOTween (DG.Tweening, outside code): tween control and settings, DOVirtual and the shortcut
// extensions the game calls, written from the game's callers.
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        // A killed tween no longer changes its target and never fires OnComplete; with complete it first jumps to the end.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.Killed)
            {
                return;
            }
            if (complete)
            {
                t.Finish();
            }
            t.Killed = true;
            Sequence sequence = t as Sequence;
            if (sequence != null)
            {
                sequence.KillChildren();
            }
        }

        public static void Complete(this Tween t)
        {
            if (t != null && t.Parent == null)
            {
                t.Finish();
            }
        }

        // Tweens play as soon as they are created.
        public static T Play<T>(this T t) where T : Tween
        {
            // Gives the tween back untouched, unlike DOTween, where Play also starts or resumes a
            // paused tween.
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.EaseType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            return SetRelative(t, true);
        }

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            t.IsRelative = isRelative;
            return t;
        }

        // DOTween.Kill(target) kills the tweens given this target.
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            // A target that is not a UnityEngine.Object is kept as null here, unlike DOTween,
            // which keeps any object as the tween's target.
            t.Target = target as Object;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t);
            return s;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.Duration, t);
            return s;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tweener tween = DOTween.To(() => 0f, v => { }, 1f, delay).SetEase(Ease.Linear).OnComplete(callback);
            tween.IgnoreTimeScale = ignoreTimeScale;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The seed is fixed at 0, so every run draws the same shake directions in the same order,
        /// unlike DOTween, whose shakes vary from run to run.
        /// </summary>
        private static readonly System.Random ShakeRandom = new System.Random(0);

        private static Tweener Start<T>(Object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            Tweener tween = DOTween.Start(new ValueTweener<T>(getter, setter, end, duration, lerp, add));
            tween.Target = target;
            return tween;
        }

        private static Tweener Float(Object target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration, bool snapping = false)
        {
            return Start(target, getter, setter, end, duration,
                (a, b, t) => snapping ? (float)Math.Round(a + (b - a) * t) : a + (b - a) * t, (a, b) => a + b);
        }

        private static Tweener Vector(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration, bool snapping = false)
        {
            return Start(target, getter, setter, end, duration, (a, b, t) => Snap(a + (b - a) * t, snapping), (a, b) => a + b);
        }

        private static Tweener Colour(Object target, DOGetter<Color> getter, DOSetter<Color> setter, Color end, float duration)
        {
            return Start(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition;
                p.x = v;
                target.localPosition = p;
            }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v;
                target.localPosition = p;
            }, endValue, duration, snapping);
        }

        // Shakes localPosition in the XY plane: vibrato moves a second, each turned up to `randomness` degrees away
        // from the opposite of the last, shrinking to nothing when fadeOut is set, and ends where it started.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            int steps = Math.Max(1, (int)(vibrato * duration));
            Vector3[] offsets = new Vector3[steps + 1];
            double angle = ShakeRandom.NextDouble() * 360.0;
            for (int i = 1; i < steps; i++)
            {
                angle = angle - 180.0 + (ShakeRandom.NextDouble() * 2.0 - 1.0) * randomness;
                float length = fadeOut ? strength * (steps - i) / steps : strength;
                double rad = angle * Math.PI / 180.0;
                offsets[i] = new Vector3((float)Math.Cos(rad) * length, (float)Math.Sin(rad) * length, 0f);
            }
            Tweener tween = Start(target, () => target.localPosition, v => target.localPosition = v, target.localPosition, duration, (a, b, t) =>
            {
                float pos = t * steps;
                int i = Math.Min(steps - 1, (int)pos);
                return Snap(a + offsets[i] + (offsets[i + 1] - offsets[i]) * (pos - i), snapping);
            }, (a, b) => a + b);
            return tween.SetEase(Ease.Linear);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Colour(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Float(target, () => target.volume, v => target.volume = v, endValue, duration);
        }
    }
}
