// Stand-in for UnityEngine.Random (UnityEngine.CoreModule): int ranges exclude their max, float ranges include it.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Draws from one System.Random, so seeds repeat runs but not Unity's own sequences.
    /// </summary>
    public static class Random
    {
        private static System.Random _rng = new();

        public static void InitState(int seed) => _rng = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            return minInclusive < maxExclusive ? _rng.Next(minInclusive, maxExclusive) : maxExclusive + 1 + _rng.Next(0, minInclusive - maxExclusive);
        }
        public static float Range(float minInclusive, float maxInclusive)
        {
            double t = _rng.Next(0, 0x1000001) / (double)0x1000000;
            return (float)(minInclusive + (maxInclusive - minInclusive) * t);
        }
        public static float value => Range(0f, 1f);
    }
}
