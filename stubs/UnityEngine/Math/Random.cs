// Stand-in for UnityEngine.Random: a static generator (System.Random underneath), reseeded by InitState.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed) => rng = new System.Random(seed);

		// In [0, 1], both ends included.
		public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		// Excludes max; with min > max the result lies in (max, min].
		public static int Range(int minInclusive, int maxExclusive) =>
			minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive)
			: minInclusive > maxExclusive ? minInclusive - rng.Next(minInclusive - maxExclusive)
			: minInclusive;

	}
}
