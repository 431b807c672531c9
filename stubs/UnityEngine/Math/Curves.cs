// Engine stand-in: AnimationCurve/Keyframe (hermite evaluation), Gradient and its keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    // Evaluates between keys with cubic hermite tangents; outside the keys it holds the end values.
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        public Keyframe[] keys => (Keyframe[])m_Keys.Clone();

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public int length => m_Keys.Length;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        /// <summary>
        /// This stub has no preWrapMode or postWrapMode, so times outside the keys always hold the
        /// end values. Unity does that only under its default clamp wrap mode and can loop or
        /// ping-pong instead.
        /// </summary>
        public float Evaluate(float time)
        {
            Keyframe[] k = m_Keys;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    // Blends linearly between keys; a new gradient is opaque white.
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_Color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys => (GradientColorKey[])m_Color.Clone();
        public GradientAlphaKey[] alphaKeys => (GradientAlphaKey[])m_Alpha.Clone();

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_Color = (GradientColorKey[])colorKeys.Clone();
            Array.Sort(m_Color, (a, b) => a.time.CompareTo(b.time));
            m_Alpha = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(m_Alpha, (a, b) => a.time.CompareTo(b.time));
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_Color.Length > 0)
            {
                int i = Span(m_Color.Length, j => m_Color[j].time, time, out float t);
                c = Color.LerpUnclamped(m_Color[i].color, m_Color[Math.Min(i + 1, m_Color.Length - 1)].color, t);
            }
            if (m_Alpha.Length > 0)
            {
                int i = Span(m_Alpha.Length, j => m_Alpha[j].time, time, out float t);
                c.a = m_Alpha[i].alpha + (m_Alpha[Math.Min(i + 1, m_Alpha.Length - 1)].alpha - m_Alpha[i].alpha) * t;
            }
            else c.a = 1f;
            return c;
        }

        // Index of the key at or before time and the fraction towards the next one.
        static int Span(int n, Func<int, float> timeOf, float time, out float t)
        {
            t = 0f;
            if (time <= timeOf(0)) return 0;
            if (time >= timeOf(n - 1)) return n - 1;
            int i = 0;
            while (i < n - 2 && time >= timeOf(i + 1)) i++;
            float dt = timeOf(i + 1) - timeOf(i);
            t = dt > 0f ? (time - timeOf(i)) / dt : 1f;
            return i;
        }
    }
}
