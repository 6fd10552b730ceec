// Stand-in for Unity's UnityEngine.Time: the frame clock that UnityEngine.Host advances.
namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta;
        internal static bool inFixedStep;

        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float unscaledDeltaTime { get; internal set; }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime * timeScale : frameDelta; } }
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }

        internal static void Reset()
        {
            time = unscaledTime = fixedTime = frameDelta = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }
    }
}
