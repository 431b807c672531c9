// Engine stand-in: Random, one shared pseudo-random source.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// This source cannot be seeded, unlike Unity, where Random.InitState makes the sequence
        /// repeatable.
        /// </summary>
        static System.Random s_Rng = new System.Random();

        // Inclusive of both ends.
        public static float value => s_Rng.Next(0, 16777217) / 16777216f;

        public static float Range(float min, float max) => min + (max - min) * value;

        // Excludes max; gives min when the range is empty.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max > min) return s_Rng.Next(min, max);
            return s_Rng.Next(max + 1, min + 1);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double ang = s_Rng.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(s_Rng.NextDouble());
                return new Vector2((float)(r * Math.Cos(ang)), (float)(r * Math.Sin(ang)));
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(s_Rng.NextDouble(), 1.0 / 3.0);

        static Vector3 onUnitSphere
        {
            get
            {
                double z = s_Rng.NextDouble() * 2.0 - 1.0, ang = s_Rng.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(ang)), (float)(r * Math.Sin(ang)), (float)z);
            }
        }
    }
}
