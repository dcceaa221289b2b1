// Stand-in for Unity's UnityEngine.Random: the game's random numbers, drawn from one System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        internal static void Seed(int seed) => rng = new System.Random(seed);

        // 2^24 + 1 evenly spaced values from 0 to 1, both ends included, as in Unity.
        static float Value() => rng.Next(0x1000001) / (float)0x1000000;

        // The max is left out; with max < min the result lies in (max, min]; with max == min it is min.
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min - rng.Next(min - max);

        // Both ends included.
        public static float Range(float min, float max) => min + (max - min) * Value();

        // A point spread evenly over the disc of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = Math.Sqrt(rng.NextDouble()), th = rng.NextDouble() * 2.0 * Math.PI;
                return new Vector2((float)(r * Math.Cos(th)), (float)(r * Math.Sin(th)));
            }
        }
    }
}
