// Stand-in for the engine's UnityEngine.Time: the frame clock, advanced by EngineLoop (1/30 s a frame).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float realSeconds)
        {
            unscaledDeltaTime = realSeconds;
            deltaTime = realSeconds * timeScale;
            unscaledTime += realSeconds;
            time += deltaTime;
            // realtimeSinceStartup moves only with frames here, while Unity reads the real clock
            // even between frames.
            realtimeSinceStartup += realSeconds;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
