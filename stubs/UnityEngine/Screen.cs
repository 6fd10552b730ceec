// Stand-in for Unity's Screen, Resolution, QualitySettings and Cursor: they keep the values the scripts set; Screen offers a fixed list of display modes.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        static readonly Resolution[] modes =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1440 },
        };

        public static Resolution currentResolution { get; private set; }

        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }

        /// <summary>Nothing is shown, so full screen or windowed makes no difference.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = new Resolution { width = width, height = height };
        }

        internal static void Reset()
        {
            currentResolution = modes[3];
        }

        static Screen() { Reset(); }
    }

    public static class QualitySettings
    {
        public static float shadowDistance = 40f;
        public static int vSyncCount = 1;

        internal static void Reset()
        {
            shadowDistance = 40f;
            vSyncCount = 1;
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }
}
