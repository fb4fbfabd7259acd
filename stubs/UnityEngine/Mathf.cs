// Stand-in for the Unity engine's Mathf and Random (UnityEngine): float maths, and a seedable random source.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }

		// Halves go to the even neighbour, as in the engine.
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static float Clamp01(float value)
		{
			if (value < 0f)
				return 0f;
			if (value > 1f)
				return 1f;
			return value;
		}
	}

	// One random source for the whole game; Engine.Reset and setting seed restart it, so runs repeat.
	public static class Random
	{
		public const int DefaultSeed = 12345;

		private static System.Random _source = new System.Random(DefaultSeed);

		public static int seed
		{
			set { _source = new System.Random(value); }
		}

		// Between min (inclusive) and max (exclusive); min when the range is empty.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return _source.Next(min, max);
		}

		// Between min and max, both inclusive.
		public static float Range(float min, float max)
		{
			float t = (float)_source.NextDouble();
			return min + (max - min) * t;
		}

		public static float value
		{
			get { return (float)_source.NextDouble(); }
		}
	}
}
