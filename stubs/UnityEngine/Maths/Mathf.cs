// Stand-in for Unity's Mathf (float helpers) and Random (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }

		public static float Max(float a, float b) { return a > b ? a : b; }

		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }

		/// <summary>t is clamped to [0, 1].</summary>
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();

		/// <summary>min inclusive, max exclusive; min when max is not above min.</summary>
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }

		/// <summary>Both ends inclusive.</summary>
		public static float Range(float min, float max) { return min + (max - min) * (rng.Next(0x1000001) / 16777216f); }
	}
}
