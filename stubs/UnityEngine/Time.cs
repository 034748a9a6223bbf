// Stand-in for Unity's engine (UnityEngine): Time — simulated; each frame advances it by Host.FrameTime,
// fixed steps of fixedDeltaTime; inside a fixed step time/deltaTime are the fixed ones, as in Unity.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_fixed_time, s_real;
        internal static float s_delta;
        internal static bool s_in_fixed;
        internal static int s_frames;

        internal static double s_now => s_in_fixed ? s_fixed_time : s_time;
        public static float time => (float)s_now;
        public static float deltaTime => s_in_fixed ? fixedDeltaTime : s_delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup => (float)s_real;
        public static int frameCount => s_frames;

        internal static void Reset()
        {
            s_time = s_fixed_time = s_real = 0;
            s_delta = 0f;
            s_in_fixed = false;
            s_frames = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
