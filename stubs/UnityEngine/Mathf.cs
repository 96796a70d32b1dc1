// Stand-in for UnityEngine.Mathf and UnityEngine.Random (Range with Unity's ends; a settable seed).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Abs(float value) { return Math.Abs(value); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int FloorToInt(float value) { return (int)Math.Floor(value); }
        public static int Clamp(int value, int min, int max) { return Math.Min(Math.Max(value, min), max); }
        public static float Clamp01(float value) { return Math.Min(Math.Max(value, 0f), 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        static int currentSeed;

        public static int seed
        {
            get { return currentSeed; }
            set
            {
                currentSeed = value;
                // A seed gives System.Random's sequence here, not the numbers Unity gives for the
                // same seed.
                generator = new System.Random(value);
            }
        }

        /// <summary>An int from min up to max, max excluded.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }
    }
}
