// Stand-in for UnityEngine's Random: a xorshift128 generator with InitState, value in [0, 1] and Range (int max exclusive); UNITY_RANDOM_SEED fixes the seed.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint x, y, z, w;

		static Random()
		{
			InitState(Environment.TickCount);
			Reseed();
		}

		internal static void Reseed()
		{
			int seed;
			if (int.TryParse(Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED"), out seed))
			{
				InitState(seed);
			}
		}

		public static void InitState(int seed)
		{
			x = (uint)seed;
			y = x * 1812433253u + 1u;
			z = y * 1812433253u + 1u;
			w = z * 1812433253u + 1u;
		}

		private static uint Next()
		{
			uint t = x ^ (x << 11);
			x = y;
			y = z;
			z = w;
			w = w ^ (w >> 19) ^ t ^ (t >> 8);
			return w;
		}

		public static float value
		{
			get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFF; }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			uint span = (uint)Math.Abs((long)max - min);
			int offset = (int)(Next() % span);
			return max > min ? min + offset : min - offset;
		}
	}
}
