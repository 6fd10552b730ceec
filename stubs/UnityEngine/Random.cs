// Stand-in for Unity's UnityEngine.Random: a seeded pseudo-random source.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random();

        public static void InitState(int seed) { source = new System.Random(seed); }

        public static float value { get { return (float)source.NextDouble(); } }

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

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.magnitude <= 1f) return v;
                }
            }
        }
    }
}
