// Stand-in for the Unity engine: Random, a seedable xorshift128 generator whose State round-trips through JsonUtility.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] private int s0, s1, s2, s3;

            internal State(uint seed)
            {
                // Each word derived from the previous one, as a Mersenne-Twister-style seed expansion.
                uint a = seed, b = a * 1812433253u + 1u, c = b * 1812433253u + 1u, d = c * 1812433253u + 1u;
                s0 = (int)a; s1 = (int)b; s2 = (int)c; s3 = (int)d;
            }

            internal uint Next()
            {
                uint t = (uint)s0, s = (uint)s3;
                s0 = s1; s1 = s2; s2 = s3;
                t ^= t << 11;
                t ^= t >> 8;
                s3 = (int)(t ^ s ^ (s >> 19));
                return (uint)s3;
            }
        }

        // Seeded from the clock at start-up, as Unity does; setting state makes the sequence repeat.
        private static State s_State = new State((uint)Environment.TickCount ^ (uint)DateTime.Now.Ticks);

        public static State state
        {
            get => s_State;
            set => s_State = value;
        }

        // In [0, 1], both ends included.
        public static float value => (s_State.Next() & 0x7FFFFFu) / 8388607f;

        // max included.
        public static float Range(float min, float max) => min + (max - min) * value;

        // max excluded; returns min when min == max.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            uint r = s_State.Next();
            if (min < max) return (int)(min + (long)(r % (ulong)((long)max - min)));
            return (int)(min - (long)(r % (ulong)((long)min - max)));
        }

        // A uniformly spread point in the circle of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI, radius = (float)Math.Sqrt(value);
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }
    }
}
