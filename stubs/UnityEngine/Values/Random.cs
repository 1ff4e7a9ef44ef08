// Stand-in for the Unity engine: the global random number source.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random();

        // 0..1, both ends included.
        public static float value => (float)(source.Next(0, 16777217) / 16777216.0);

        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

        // The max is excluded; equal ends give min; a reversed range gives a value in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return source.Next(minInclusive, maxExclusive);
            return minInclusive > maxExclusive ? source.Next(maxExclusive + 1, minInclusive + 1) : minInclusive;
        }
    }
}
