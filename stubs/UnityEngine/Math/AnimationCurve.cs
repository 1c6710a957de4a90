// Stand-in for UnityEngine (the Unity engine, not rebuilt): AnimationCurve (cubic Hermite over keys, clamped ends) and Keyframe.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> k = new List<Keyframe>();
        public WrapMode preWrapMode, postWrapMode;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => k.ToArray();
            set { k.Clear(); if (value != null) k.AddRange(value); k.Sort((a, b) => a.time.CompareTo(b.time)); }
        }
        public int length => k.Count;
        public Keyframe this[int i] => k[i];

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            if (k.Exists(x => x.time == key.time)) return -1;
            int i = k.FindIndex(x => x.time > key.time);
            if (i < 0) i = k.Count;
            k.Insert(i, key);
            return i;
        }
        public int MoveKey(int index, Keyframe key) { k.RemoveAt(index); return AddKey(key); }
        public void RemoveKey(int index) => k.RemoveAt(index);

        /// <summary>
        /// Ends are always clamped: preWrapMode and postWrapMode are stored but never read, whereas
        /// Unity loops or ping-pongs outside the key range when those modes ask for it.
        /// </summary>
        public float Evaluate(float t)
        {
            int n = k.Count;
            if (n == 0) return 0f;
            if (n == 1 || t <= k[0].time) return k[0].value;
            if (t >= k[n - 1].time) return k[n - 1].value;
            int i = 1;
            while (k[i].time < t) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float tg = t1 == t0 ? 0f : (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, 0f, tg), new Keyframe(t1, v1, tg, 0f));
        }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public static AnimationCurve Constant(float t0, float t1, float v) => new AnimationCurve(new Keyframe(t0, v), new Keyframe(t1, v));
    }
}
