// Stand-in for UnityEngine.Random: a seedable xorshift128 generator shared by the whole game.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random() { InitState(int.TryParse(Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED"), out int fixedSeed) ? fixedSeed : Environment.TickCount); }

        // Expands the seed into four words with the Mersenne-Twister init recurrence.
        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = 1812433253u * s0 + 1u;
            s2 = 1812433253u * s1 + 1u;
            s3 = 1812433253u * s2 + 1u;
        }

        public static int seed { set { InitState(value); } }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // Uniform in [0, 1] inclusive, as Unity's.
        public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max exclusive; when max < min the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) { int t = min; min = max + 1; max = t + 1; }
            return min + (int)(Next() % (uint)(max - min));
        }
    }
}
