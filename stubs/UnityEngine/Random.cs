// Stands in for the Unity engine: UnityEngine.Random, a seeded xorshift128 generator.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint s_X, s_Y, s_Z, s_W;
		static int s_Seed;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		public static void InitState(int seed)
		{
			s_Seed = seed;
			// the seed spread over the four words (as the engine's generator does)
			s_X = (uint)seed;
			s_Y = s_X * 1812433253u + 1u;
			s_Z = s_Y * 1812433253u + 1u;
			s_W = s_Z * 1812433253u + 1u;
		}

		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		static uint Next()
		{
			uint t = s_X ^ (s_X << 11);
			s_X = s_Y; s_Y = s_Z; s_Z = s_W;
			s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
			return s_W;
		}

		/// <summary>A number in [0, 1], both ends included.</summary>
		public static float value
		{
			get { return (Next() & 0x7FFFFFu) / 8388607f; }
		}

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An int in [min, max), max excluded (min when the range is empty).</summary>
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (max < min)
			{
				// the engine allows a reversed range: (max, min]
				uint span2 = (uint)(min - max);
				return min - (int)(Next() % span2);
			}
			uint span = (uint)(max - min);
			return min + (int)(Next() % span);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * 2f * Mathf.PI;
				float r = Mathf.Sqrt(value);
				return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = value * 2f * Mathf.PI;
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
		}

		public static Quaternion rotation
		{
			get
			{
				// uniform over all rotations (Shoemake)
				float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
				float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
			}
		}
	}
}
