// Stand-in for UnityEngine's Mathf: float maths helpers with Unity's semantics, and an own 2D Perlin noise.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int v) => Math.Abs(v);
		public static float Sign(float f) => f >= 0f ? 1f : -1f;
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
		public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

		// Like Unity (System.Math.Round), halves round to the even neighbour.
		public static float Round(float f) => (float)Math.Round(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);

		public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);


		// Gradient (Perlin) noise on a unit lattice; 0.5 at lattice points, smooth, within [0, 1].
		static readonly int[] perm = MakePermutation();
		static int[] MakePermutation()
		{
			var rng = new System.Random(20240611);
			var p = new int[512];
			for (int i = 0; i < 256; i++) p[i] = i;
			for (int i = 255; i > 0; i--) { int j = rng.Next(i + 1); (p[i], p[j]) = (p[j], p[i]); }
			for (int i = 0; i < 256; i++) p[256 + i] = p[i];
			return p;
		}
		static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);
		static float Grad(int h, float x, float y) => (h & 7) switch
		{
			0 => x + y, 1 => -x + y, 2 => x - y, 3 => -x - y,
			4 => x, 5 => -x, 6 => y, _ => -y,
		};
		/// <summary>
		/// The lattice is shuffled here from a fixed seed, so the value at a given point differs
		/// from Unity's, and Clamp01 keeps every result in [0, 1], whereas Unity's noise may fall
		/// slightly below 0 or above 1.
		/// </summary>
		public static float PerlinNoise(float x, float y)
		{
			double fx = Math.Floor(x), fy = Math.Floor(y);
			int xi = (int)(long)fx & 255, yi = (int)(long)fy & 255;
			float dx = (float)(x - fx), dy = (float)(y - fy);
			float u = Fade(dx), v = Fade(dy);
			int a = perm[xi] + yi, b = perm[xi + 1] + yi;
			float n0 = LerpUnclamped(Grad(perm[a], dx, dy), Grad(perm[b], dx - 1f, dy), u);
			float n1 = LerpUnclamped(Grad(perm[a + 1], dx, dy - 1f), Grad(perm[b + 1], dx - 1f, dy - 1f), u);
			return Clamp01((LerpUnclamped(n0, n1, v) + 1f) * 0.5f);
		}
	}
}
