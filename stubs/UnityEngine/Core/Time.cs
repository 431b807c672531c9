// Engine stand-in: Time, advanced by EngineLoop.Frame.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_time, s_deltaTime, s_unscaledDeltaTime, s_fixedTime;
        internal static bool s_inFixedStep;
        static int s_frameCount;
        static float s_timeScale = 1f;
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static double s_realOffset;      // keeps realtime at least as far on as the frames have gone
        static double s_realAtLastFrame;

        public static float time { get { return s_inFixedStep ? s_fixedTime : s_time; } }
        public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } }
        public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
        public static float fixedTime { get { return s_fixedTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get { return s_frameCount; } }
        public static float timeScale
        {
            get { return s_timeScale; }
            set { if (value < 0f) { Debug.LogError("Time.timeScale is out of range."); return; } s_timeScale = value; }
        }
        public static float realtimeSinceStartup { get { return (float)(s_clock.Elapsed.TotalSeconds + s_realOffset); } }

        internal static void BeginFrame(float dt)
        {
            if (dt < 0f) dt = 0f;
            double now = s_clock.Elapsed.TotalSeconds;
            double passed = now - s_realAtLastFrame;
            // If a frame of 0.1 s arrives after only 0.02 s of wall time, 0.08 s is added to the
            // offset. Unity's realtime follows the wall clock alone.
            if (passed < dt) s_realOffset += dt - passed;
            s_realAtLastFrame = now;
            s_frameCount++;
            s_unscaledDeltaTime = dt;
            s_deltaTime = System.Math.Min(dt, maximumDeltaTime) * s_timeScale;
            s_time += s_deltaTime;
        }

        internal static void ResetState()
        {
            s_time = s_deltaTime = s_unscaledDeltaTime = s_fixedTime = 0f;
            s_frameCount = 0;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
            s_inFixedStep = false;
        }
    }
}
