// Stand-in for DOTween (DG.Tweening): tweens of a float or double value through a getter and a setter,
// eased, advanced by the player loop at the end of each frame by Time.deltaTime; the completion
// callback runs in the frame the tween reaches its end value. EngineLoop.Reset drops running tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum Ease { OutQuad, InOutSine }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        static readonly List<Tweener> running = new List<Tweener>();

        static DOTween() { EngineLoop.FrameEnd += Update; }

        public static void Init() { }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Start(new Tweener(getter(), endValue, duration, defaultEaseType, v => setter((float)v)));
        }

        public static Tweener To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
        {
            return Start(new Tweener(getter(), endValue, duration, defaultEaseType, v => setter(v)));
        }

        static Tweener Start(Tweener t)
        {
            running.Add(t);
            return t;
        }

        static void Update()
        {
            foreach (Tweener t in running.ToArray())
            {
                if (t.Advance(Time.deltaTime)) running.Remove(t);
            }
        }

        internal static void Reset()
        {
            running.Clear();
            defaultEaseType = Ease.OutQuad;
        }
    }

    public class Tweener
    {
        readonly double from, to;
        readonly float duration;
        readonly Ease ease;
        readonly Action<double> set;
        TweenCallback onComplete;
        float elapsed;

        internal Tweener(double from, double to, float duration, Ease ease, Action<double> set)
        {
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.ease = ease;
            this.set = set;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        // true when the tween has reached its end
        internal bool Advance(float dt)
        {
            elapsed += dt;
            double t = duration > 0f ? Math.Min(1.0, elapsed / duration) : 1.0;
            double e = ease == Ease.InOutSine ? (1.0 - Math.Cos(Math.PI * t)) / 2.0 : 1.0 - (1.0 - t) * (1.0 - t);
            set(from + (to - from) * e);
            if (t < 1.0) return false;
            onComplete?.Invoke();
            return true;
        }
    }
}
