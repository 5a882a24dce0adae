// Stand-in for UnityEngine.Random (Unity engine): a seedable xorshift128 generator, so that runs repeat exactly.
namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;
		static int _seed;

		static Random()
		{
			seed = 0;
		}

		public static int seed
		{
			get { return _seed; }
			set
			{
				_seed = value;
				s0 = (uint)value;
				s1 = s0 * 1812433253u + 1u;
				s2 = s1 * 1812433253u + 1u;
				s3 = s2 * 1812433253u + 1u;
			}
		}

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		public static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			if (min >= max)
				return min;
			return min + (int)(Next() % (uint)(max - min));
		}
	}
}
