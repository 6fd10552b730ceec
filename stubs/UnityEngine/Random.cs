// Stand-in for Unity's UnityEngine.Random: a pseudo-random source.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random();

        public static float value { get { return (float)source.NextDouble(); } }

        /// <summary>
        /// Unity's Range(float) and value include max. NextDouble stays below 1, so this never
        /// returns max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)source.NextDouble() * (max - min); }

        public static int Range(int min, int max) { return max <= min ? min : source.Next(min, max); }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
