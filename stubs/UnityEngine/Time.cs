// Stand-in for Unity's UnityEngine.Time: the frame clock that UnityEngine.Host advances. Nothing scales time here.
namespace UnityEngine
{
    public static class Time
    {
        internal const float fixedDeltaTime = 0.02f;
        internal static float frameDelta;
        internal static bool inFixedStep;

        public static float time { get; internal set; }
        public static float unscaledTime { get { return time; } }
        /// <summary>
        /// Unity's realtimeSinceStartup is wall-clock time. Here it only moves when the host
        /// advances the frame clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static int frameCount { get; internal set; }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }

        internal static void Reset()
        {
            time = frameDelta = 0f;
            frameCount = 0;
            inFixedStep = false;
        }
    }
}
