// Stand-in for UnityEngine.Time (the Unity engine is not part of this project): the clocks advance by the host's fixed frame step.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_DeltaTime;
        internal static bool s_InFixedUpdate;
        static float s_TimeScale = 1f;

        public static float deltaTime { get { return s_InFixedUpdate ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }

        internal static float s_LevelLoadTime;

        internal static void Reset()
        {
            s_DeltaTime = 0f;
            s_InFixedUpdate = false;
            s_TimeScale = 1f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            realtimeSinceStartup = 0f;
            fixedDeltaTime = 0.02f;
            fixedTime = 0f;
            frameCount = 0;
            s_LevelLoadTime = 0f;
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            s_DeltaTime = step * s_TimeScale;
            time += s_DeltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }
    }
}
