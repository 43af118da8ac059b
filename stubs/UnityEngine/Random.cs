// Stand-in for Unity's Random: a seedable xorshift128 generator (Random.seed), Range (int and float) and insideUnitSphere.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        private static uint s_x, s_y, s_z, s_w;

        /// <summary>
        /// Unity seeds its generator from the clock at start-up; here the seed starts at 0, so
        /// every run draws the same numbers until seed is set.
        /// </summary>
        static Random()
        {
            seed = 0;
        }

        public static int seed
        {
            set
            {
                s_x = (uint)value;
                s_y = s_x * 1812433253u + 1u;
                s_z = s_y * 1812433253u + 1u;
                s_w = s_z * 1812433253u + 1u;
            }
        }

        private static uint Next()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y;
            s_y = s_z;
            s_z = s_w;
            s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
            return s_w;
        }

        private static float NextFloat()
        {
            return (Next() & 0x7FFFFF) / 8388607f;
        }

        // [min, max) for max > min; min when they are equal.
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            if (max < min)
            {
                return max + 1 + (int)(Next() % (uint)(min - max));
            }
            return min + (int)(Next() % (uint)(max - min));
        }

        // [min, max] for floats.
        public static float Range(float min, float max)
        {
            return min + (max - min) * NextFloat();
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(NextFloat() * 2f - 1f, NextFloat() * 2f - 1f, NextFloat() * 2f - 1f);
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }
    }
}
