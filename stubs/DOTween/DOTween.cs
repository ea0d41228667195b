// Stand-in for DOTween (DG.Tweening): tweens and sequences that run on the engine's frame loop, their eases and loops.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // The hidden runner object's component: advances every running tween once a frame.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InOutSine, OutQuad, InCubic, OutCirc, InBack, OutBack, OutElastic, InOutElastic }

    public enum RotateMode { Fast, FastBeyond360 }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Full3D, TopDown2D }

    public static class DOTween
    {
        private static readonly List<Tween> running = new List<Tween>();
        private static DOTweenComponent runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTween<float>(null, getter, setter, (s, e) => s + (endValue - s) * e, duration);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new ValueTween<int>(null, getter, setter, (s, e) => (int)Math.Round(s + (endValue - s) * (double)e), duration);
        }

        // The text is revealed from the start: the first N characters of the end value.
        public static Tweener To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
        {
            string end = endValue ?? string.Empty;
            return new ValueTween<string>(null, getter, setter,
                (s, e) => end.Substring(0, Math.Max(0, Math.Min(end.Length, (int)Math.Round(end.Length * e)))), duration);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                GameObject go = new GameObject();
                go.name = "[DOTween]";
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            running.Add(t);
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in running.ToArray())
            {
                if (!t.active || t.sequenced || t.paused)
                {
                    continue;
                }
                if (t.TargetGone())
                {
                    t.Stop();
                    continue;
                }
                try
                {
                    if (!t.Step(dt))
                    {
                        t.Stop();
                        if (t.onComplete != null)
                        {
                            t.onComplete();
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Stop();
                }
            }
            running.RemoveAll(t => !t.active || t.sequenced);
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in running.ToArray())
            {
                if (t.active && !t.sequenced && ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, position, waited, seqStart;
        internal int loops = 1, doneLoops;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool active = true, locked, started, sequenced, childDone, paused;

        internal abstract void Startup();

        // Sets the tween's state for the time "to" (seconds within one loop), coming from "from".
        internal abstract void Render(float from, float to);

        internal virtual void Rewind()
        {
        }

        internal virtual void Stop()
        {
            active = false;
        }

        internal bool TargetGone()
        {
            UnityEngine.Object o = target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        // Advances a tween that runs on its own; false once it has reached its end.
        internal bool Step(float dt)
        {
            locked = true;
            if (!started)
            {
                waited += dt;
                if (waited < delay)
                {
                    return true;
                }
                dt = waited - delay;
                started = true;
                Startup();
            }
            float from = position;
            position += dt;
            while (duration > 0 && position >= duration && (loops < 0 || doneLoops + 1 < loops))
            {
                Render(from, duration);
                doneLoops++;
                position -= duration;
                from = 0;
                Rewind();
            }
            if (duration > 0 && position < duration)
            {
                Render(from, position);
                return true;
            }
            Render(from, duration);
            position = duration;
            return false;
        }

        internal void GotoEnd()
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            Render(position, duration);
            position = duration;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value read and written through a getter and a setter; "eval" maps (start value, eased time) to the value.
    internal sealed class ValueTween<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, float, T> eval;
        private T start;

        internal ValueTween(object target, DOGetter<T> getter, DOSetter<T> setter, Func<T, float, T> eval, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.eval = eval;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            start = getter();
        }

        internal override void Render(float from, float to)
        {
            setter(eval(start, duration > 0 ? EaseCurve.Evaluate(ease, to / duration) : 1f));
        }
    }

    // Runs its children on its own timeline; a child is set only while the timeline crosses its span.
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        internal void Add(float at, Tween t)
        {
            if (!active || locked || !t.active || t.sequenced)
            {
                return;
            }
            t.sequenced = true;
            t.seqStart = at + t.delay;
            children.Add(t);
            duration = Math.Max(duration, t.seqStart + t.duration);
        }

        internal void AddInterval(float interval)
        {
            if (active && !locked)
            {
                duration += interval;
            }
        }

        internal override void Startup()
        {
        }

        /// <summary>
        /// Unlike DOTween, a sequence's own ease is never applied here: children get the raw
        /// timeline time, so SetEase on a Sequence has no effect.
        /// </summary>
        internal override void Render(float from, float to)
        {
            foreach (Tween c in children)
            {
                if (c.childDone || to < c.seqStart || c.TargetGone())
                {
                    continue;
                }
                float local = Math.Min(to - c.seqStart, c.duration);
                if (!c.started)
                {
                    c.started = true;
                    c.Startup();
                }
                c.Render(c.position, local);
                c.position = local;
                if (local >= c.duration)
                {
                    c.childDone = true;
                    if (c.onComplete != null)
                    {
                        c.onComplete();
                    }
                }
            }
        }

        internal override void Rewind()
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                Tween c = children[i];
                if (c.started && !c.TargetGone())
                {
                    c.Render(c.position, 0);
                }
                c.position = 0;
                c.childDone = false;
            }
        }

        internal override void Stop()
        {
            active = false;
            foreach (Tween c in children)
            {
                c.Stop();
            }
        }
    }

    internal static class EaseCurve
    {
        private const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutSine:
                    return (float)(1 - Math.Cos(Math.PI * t)) / 2f;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InBack:
                    return t * t * ((Back + 1) * t - Back);
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((Back + 1) * t + Back) + 1;
                case Ease.OutElastic:
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3)) + 1;
                case Ease.InOutElastic:
                    double s = Math.Sin((2 * t - 1 - 0.1125) * 2 * Math.PI / 0.45);
                    return t < 0.5f
                        ? (float)(-0.5 * Math.Pow(2, 20 * t - 10) * s)
                        : (float)(0.5 * Math.Pow(2, -20 * t + 10) * s + 1);
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }
    }
}
