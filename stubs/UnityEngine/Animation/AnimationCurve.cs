// Stand-in for UnityEngine.AnimationCurve and Keyframe: Hermite evaluation between keys, clamped outside them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its keys sorted by time and evaluates cubic Hermite segments between neighbouring
    /// keys.
    /// </summary>
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
        internal float time { get; }
        internal float value { get; }
        internal float inTangent { get; }
        internal float outTangent { get; }
    }

    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            foreach (var k in keys) AddKey(k);
        }

        /// <summary>Inserts in time order; a key at a time already taken is refused (-1).</summary>
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < keyList.Count && keyList[i].time < key.time) i++;
            if (i < keyList.Count && keyList[i].time == key.time) return -1;
            keyList.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            if (keyList.Count == 0) return 0f;
            // Outside the keys this always clamps: there is no preWrapMode or postWrapMode, unlike
            // Unity's Loop and PingPong.
            if (time <= keyList[0].time) return keyList[0].value;
            var last = keyList[keyList.Count - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (keyList[i].time < time) i++;
            Keyframe a = keyList[i - 1], b = keyList[i];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;   // stepped
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt
                 + (t3 - t2) * b.inTangent * dt + (-2 * t3 + 3 * t2) * b.value;
        }
    }
}
