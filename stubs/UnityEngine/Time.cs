// Stand-in for the Unity engine: Time, the simulated clock advanced by the frame loop (Host.Frame).
using System;

namespace UnityEngine
{
    public class Time
    {
        internal static double s_Time, s_UnscaledTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static float s_FixedDeltaTime = 0.02f, s_TimeScale = 1f;
        internal static bool inFixedStep;
        internal static int frameCount;

        public static float time => (float)s_Time;
        // Inside FixedUpdate and the physics step deltaTime is the fixed step, as in Unity.
        public static float deltaTime => inFixedStep ? s_FixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float fixedDeltaTime { get => s_FixedDeltaTime; set => s_FixedDeltaTime = Math.Max(value, 0.0001f); }
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(value, 0f); }

        internal static float realtimeSinceStartup => (float)s_UnscaledTime;

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_FixedDeltaTime = 0.02f;
            s_TimeScale = 1f;
            inFixedStep = false;
            frameCount = 0;
        }
    }
}
