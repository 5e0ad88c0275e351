// Stand-in for UnityEngine.AnimationCurve.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] k;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // A copy, sorted by time.
        public Keyframe[] keys
        {
            get => (Keyframe[])k.Clone();
            set { k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(k, (p, q) => p.time.CompareTo(q.time)); }
        }

        // Index of the new key, or -1 when a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < k.Length && k[i].time < key.time) i++;
            if (i < k.Length && k[i].time == key.time) return -1;
            var n = new Keyframe[k.Length + 1];
            Array.Copy(k, n, i);
            n[i] = key;
            Array.Copy(k, i, n, i + 1, k.Length - i);
            k = n;
            return i;
        }

        // Smooth tangent: the slope between the neighbouring keys (or towards the only one).
        public int AddKey(float time, float value)
        {
            int i = 0;
            while (i < k.Length && k[i].time < time) i++;
            float slope = 0f;
            if (i > 0 && i < k.Length) slope = (k[i].value - k[i - 1].value) / (k[i].time - k[i - 1].time);
            else if (i > 0) slope = (value - k[i - 1].value) / (time - k[i - 1].time);
            else if (i < k.Length && k[i].time > time) slope = (k[i].value - value) / (k[i].time - time);
            return AddKey(new Keyframe(time, value, slope, slope));
        }

        // Cubic Hermite between the keys around t; held at the end values outside them.
        public float Evaluate(float t)
        {
            int n = k.Length;
            if (n == 0) return 0f;
            if (t <= k[0].time) return k[0].value;
            if (t >= k[n - 1].time) return k[n - 1].value;
            int lo = 0, hi = n - 1;
            while (hi - lo > 1) { int m = (lo + hi) / 2; if (k[m].time <= t) lo = m; else hi = m; }
            Keyframe a = k[lo], b = k[hi];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
