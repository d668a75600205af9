// Stand-in for the DOTween tweening library (DG.Tweening): the settings and control calls on tweens (a null or
// killed tween is ignored) and the shortcuts on Transform and Image the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        /// <summary>overshoot: how far OutBack goes past the end (1.70158 by default).</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t != null) { t.ease = ease; t.overshoot = overshoot; }
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        /// <summary>loops: how many times it plays; -1 forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null) { t.loops = loops < 0 ? -1 : Math.Max(1, loops); t.loopType = loopType; }
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>The end value is taken as a change added to the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null) t.relative = isRelative;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && !t.killed && !t.done) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = false;
            return t;
        }

        public static bool IsPlaying(this Tween t) { return t != null && !t.killed && t.playing; }

        /// <summary>Back to the start value and play. (Tweens here have no delays, so includeDelay changes nothing.)</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || t.killed) return;
            t.Goto(0f, false);
            t.done = false;
            t.playing = true;
        }

        /// <summary>Jumps to the end (a forever-looping tween: the end of its current loop) and calls OnComplete;
        /// withCallbacks also calls those of a sequence's tweens passed on the way.</summary>
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (t == null || t.killed || t.done) return;
            float end = t.loops >= 0 ? t.Total : t.duration > 0f ? (MathF.Floor(t.elapsed / t.duration) + 1f) * t.duration : 0f;
            t.Goto(end, withCallbacks);
            t.Finish();
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.Complete(true);
            t.KillNow();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration);
        }

        /// <summary>snapping: positions are rounded to whole units.</summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition,
                v => target.localPosition = snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v,
                endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition.y, y => {
                Vector3 p = target.localPosition;
                p.y = snapping ? MathF.Round(y) : y;
                target.localPosition = p;
            }, endValue, duration);
        }

        /// <summary>Tweens the local Euler angles (degrees) straight from their start to endValue.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
        }

        /// <summary>Shakes the local position in x and y: a new random offset within strength (per axis) vibrato times a second,
        /// shrinking to nothing at the end, where it is back at its start. New offsets each loop and each restart.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10)
        {
            Vector3[] points = new Vector3[Math.Max(2, (int)MathF.Round(vibrato * duration)) + 1];   // first and last stay zero
            Vector3 origin = Vector3.zero;
            int loop = -1;
            float seen = 0f;
            Tweener tw = new Tweener(duration);
            tw.setup = () => origin = target.localPosition;
            tw.apply = (e, k) => {
                int n = points.Length - 1;
                if (k != loop || tw.elapsed < seen) {
                    for (int i = 1; i < n; i++) {
                        float a = UnityEngine.Random.Range(0f, 2f * MathF.PI);
                        float r = (1f - (float)i / n) * UnityEngine.Random.Range(0.5f, 1f);
                        points[i] = new Vector3(MathF.Cos(a) * r * strength.x, MathF.Sin(a) * r * strength.y, 0f);
                    }
                }
                loop = k;
                seen = tw.elapsed;
                float f = Math.Clamp(e, 0f, 1f) * n;
                int j = Math.Min((int)f, n - 1);
                target.localPosition = origin + points[j] + (points[j + 1] - points[j]) * (f - j);
            };
            return tw;
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.To(() => target.fillAmount, v => target.fillAmount = v, Math.Clamp(endValue, 0f, 1f), duration);
        }
    }
}
