// Stand-in for Unity's Time: a fixed frame of 1/40 s (GameMgr's target frame rate), scaled by timeScale; deterministic, not the wall clock.
namespace UnityEngine
{
    public sealed class Time
    {
        internal const float FrameSeconds = 1f / 40f;

        internal static double s_time;
        internal static double s_unscaledTime;
        internal static double s_levelLoadTime;
        internal static float s_deltaTime;
        internal static float s_timeScale = 1f;
        internal static int s_frameCount;

        public static float time
        {
            get { return (float)s_time; }
        }

        public static float deltaTime
        {
            get { return s_deltaTime; }
        }

        /// <summary>
        /// Unity reports the real length of the last frame; this stub always returns 1/40 s,
        /// whatever timeScale is.
        /// </summary>
        public static float unscaledDeltaTime
        {
            get { return FrameSeconds; }
        }

        public static float unscaledTime
        {
            get { return (float)s_unscaledTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_unscaledTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(s_time - s_levelLoadTime); }
        }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            s_frameCount++;
            s_deltaTime = FrameSeconds * s_timeScale;
            s_time += s_deltaTime;
            s_unscaledTime += FrameSeconds;
        }

        internal static void LevelLoaded()
        {
            s_levelLoadTime = s_time;
        }

        internal static void Reset()
        {
            s_time = 0;
            s_unscaledTime = 0;
            s_levelLoadTime = 0;
            s_deltaTime = 0f;
            s_timeScale = 1f;
            s_frameCount = 0;
        }
    }
}
