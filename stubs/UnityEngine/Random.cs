// Stand-in for Unity's Random: a seeded pseudo-random source (Range is max-exclusive for ints, inclusive for floats).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed) { s_Random = new System.Random(seed); }
        /// <summary>
        /// NextDouble never returns 1, so value and float Range never reach their upper end;
        /// Unity's value can be exactly 1.
        /// </summary>
        public static float value => (float)s_Random.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive < maxExclusive ? s_Random.Next(minInclusive, maxExclusive) : minInclusive > maxExclusive ? s_Random.Next(maxExclusive + 1, minInclusive + 1) : minInclusive;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }
    }
}
