// Stand-in for the DOTween tweening library (DG.Tweening): tweens, sequences, eases and loops, driven by the
// engine's frame loop through a hidden driver object. Only what the game calls; see Shortcuts.cs for the calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, OutBack }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>A change of values over time. Plays from the moment it is made; the start is read on its first run.</summary>
    public abstract class Tween
    {
        public float timeScale = 1f;
        internal float duration, elapsed, overshoot = 1.70158f;
        internal int loops = 1;                       // -1: forever
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, relative, autoKill = true, playing = true, started, done, killed;
        internal Action setup, onComplete;

        internal Tween(float duration) { this.duration = duration; TweenDriver.Add(this); }

        internal float Total { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        /// <summary>Sets the values for eased progress e of loop k (k counts from 0).</summary>
        internal abstract void Apply(float e, int k, bool fire);

        /// <summary>Moves to time t; true when this move reaches the end for the first time.</summary>
        internal bool Goto(float t, bool fire)
        {
            if (!started) { started = true; if (setup != null) setup(); }
            float total = Total;
            elapsed = t < 0f ? 0f : t > total ? total : t;
            int k = loops > 0 ? loops - 1 : 0;
            float p = 1f;
            if (duration > 0f) {
                k = (int)(elapsed / duration);
                if (loops > 0 && k > loops - 1) k = loops - 1;
                p = Math.Clamp((elapsed - k * duration) / duration, 0f, 1f);
            }
            if (loopType == LoopType.Yoyo && k % 2 == 1) p = 1f - p;
            Apply(Eval(p), k, fire);
            bool first = elapsed >= total && !done;
            done = elapsed >= total;
            return first;
        }

        float Eval(float p)
        {
            switch (ease) {
                case Ease.Linear: return p;
                case Ease.InQuad: return p * p;
                case Ease.OutQuad: return p * (2f - p);
                default: p -= 1f; return p * p * ((overshoot + 1f) * p + overshoot) + 1f;   // OutBack
            }
        }

        /// <summary>Reached the end: stop, call OnComplete, and kill unless auto-kill is off.</summary>
        internal void Finish()
        {
            done = true;
            playing = false;
            try { if (onComplete != null) onComplete(); }
            finally { if (autoKill && done) KillNow(); }
        }

        internal virtual void KillNow()
        {
            killed = true;
            playing = false;
            TweenDriver.Remove(this);
        }
    }

    /// <summary>A tween of one value between its start and end through a getter and setter.</summary>
    public class Tweener : Tween
    {
        internal Action<float, int> apply;

        internal Tweener(float duration) : base(duration) { }

        /// <summary>isIndependentUpdate: advance by unscaled time. A member, as the game calls it where DG.Tweening is not imported.</summary>
        public Tweener SetUpdate(bool isIndependentUpdate) { unscaled = isIndependentUpdate; return this; }

        internal override void Apply(float e, int k, bool fire) { apply(e, k); }
    }

    /// <summary>Tweens played one after another; the appended tweens belong to it and are not driven on their own.</summary>
    public class Sequence : Tween
    {
        readonly List<Tween> m_items = new List<Tween>();
        readonly List<float> m_starts = new List<float>();

        internal Sequence() : base(0f) { ease = Ease.Linear; }

        public Sequence Append(Tween t)
        {
            if (t == null || t.killed || t == this) return this;
            TweenDriver.Remove(t);
            m_starts.Add(duration);
            m_items.Add(t);
            duration += t.duration * Math.Max(1, t.loops);
            return this;
        }

        internal override void Apply(float e, int k, bool fire)
        {
            float t = e * duration;
            // Tweens not reached yet are rewound last to first; then the rest go in order, the current one last.
            for (int i = m_items.Count - 1; i >= 0; i--)
                if (m_starts[i] > t && m_items[i].elapsed > 0f) m_items[i].Goto(0f, false);
            for (int i = 0; i < m_items.Count; i++) {
                Tween c = m_items[i];
                if (m_starts[i] <= t && c.Goto(t - m_starts[i], fire) && fire && c.onComplete != null) c.onComplete();
            }
        }

        internal override void KillNow()
        {
            base.KillNow();
            foreach (Tween t in m_items) t.KillNow();
        }
    }

    public static class DOTween
    {
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, x) => a + (b - a) * x, (a, b) => a + b);
        }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, x) => a + (b - a) * x, (a, b) => a + b);
        }

        public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, x) => a + (b - a) * x, (a, b) => a + b);
        }

        public static Sequence Sequence() { return new Sequence(); }

        // lerp(a, b, x) = a + (b - a) * x unclamped; Incremental loops add the whole change once per loop done.
        static Tweener Make<T>(Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            Tweener tw = new Tweener(duration);
            T from = default(T), to = end;
            tw.setup = () => { from = get(); to = tw.relative ? add(from, end) : end; };
            tw.apply = (e, k) => set(lerp(from, to, tw.loopType == LoopType.Incremental ? e + k : e));
            return tw;
        }
    }

    /// <summary>The hidden object whose Update advances every live tween; made with the first tween.</summary>
    internal class TweenDriver : MonoBehaviour
    {
        static readonly List<Tween> s_live = new List<Tween>();
        static TweenDriver s_driver;
        static TweenDriver() { EngineHost.Resetting += Drop; }

        internal static void Add(Tween t)
        {
            if (s_driver == null) {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_driver = go.AddComponent<TweenDriver>();
            }
            s_live.Add(t);
        }

        internal static void Remove(Tween t) { s_live.Remove(t); }

        /// <summary>Scene teardown: every tween is killed and a new driver is made with the next tween.</summary>
        static void Drop()
        {
            s_driver = null;
            foreach (Tween t in s_live.ToArray()) t.KillNow();
            s_live.Clear();
        }

        void Update()
        {
            foreach (Tween t in s_live.ToArray()) {
                if (t.killed || !t.playing) continue;
                float dt = (t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale;
                try { if (t.Goto(t.elapsed + dt, true)) t.Finish(); }
                catch (Exception e) {
                    Debug.LogError("Tween killed after an error in its target or callback: " + e);
                    t.KillNow();
                }
            }
        }
    }
}
