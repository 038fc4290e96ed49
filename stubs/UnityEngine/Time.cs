// Stand-in for part of the Unity engine: Time, fed by the simulated frame loop (Engine.Step), never by the clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static int s_FrameCount;
        internal static double s_Time, s_UnscaledTime, s_FixedTime, s_LevelLoadTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixedUpdate;
        static float s_TimeScale = 1f;
        static float s_FixedDeltaTime = 0.02f;

        public static int frameCount { get { return s_FrameCount; } }
        // Inside FixedUpdate, time and deltaTime are the fixed step's, as in Unity.
        public static float time { get { return (float)(s_InFixedUpdate ? s_FixedTime : s_Time); } }
        public static float deltaTime { get { return s_InFixedUpdate ? s_FixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } }
        public static float fixedUnscaledDeltaTime { get { return s_TimeScale > 0f ? s_FixedDeltaTime / s_TimeScale : s_FixedDeltaTime; } }
        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f || value > 100f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                s_TimeScale = value;
            }
        }
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
    }
}
