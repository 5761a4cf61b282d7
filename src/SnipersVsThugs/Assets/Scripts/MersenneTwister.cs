/*
 * Keeps a 624-word state that the seeding constructor fills from one seed. NextUInt rebuilds the
 * whole state in one pass each time all 624 words have been read, then tempers the next word with
 * shifts and masks. NextSingle scales that result into a float, so all output comes from the same
 * sequence.
 */
using System;

// MT19937 pseudo random generator. Seeded, it gives the same sequence every time (the tutorial seeds it).
public class MersenneTwister
{
	private const int N = 624;
	private const int M = 397;
	private const uint MATRIX_A = 0x9908b0dfU;
	private const uint UPPER_MASK = 0x80000000U;
	private const uint LOWER_MASK = 0x7fffffffU;

	private uint[] mt = new uint[N];
	private int mti;

	public MersenneTwister() : this(UnityEngine.Random.Range(int.MinValue, int.MaxValue))
	{
	}

	public MersenneTwister(int seed)
	{
		unchecked
		{
			mt[0] = (uint)seed;
			for (mti = 1; mti < N; mti++)
			{
				mt[mti] = 1812433253U * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
			}
		}
	}

	public uint NextUInt()
	{
		uint y;
		unchecked
		{
			// The constructor leaves mti at 624, so the first call rebuilds the state before it
			// reads any word.
			if (mti >= N)
			{
				int kk;
				for (kk = 0; kk < N - M; kk++)
				{
					y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
					mt[kk] = mt[kk + M] ^ (y >> 1) ^ ((y & 1U) * MATRIX_A);
				}
				for (; kk < N - 1; kk++)
				{
					y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
					mt[kk] = mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1U) * MATRIX_A);
				}
				y = (mt[N - 1] & UPPER_MASK) | (mt[0] & LOWER_MASK);
				mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ ((y & 1U) * MATRIX_A);
				mti = 0;
			}

			y = mt[mti++];
			y ^= (y >> 11);
			y ^= (y << 7) & 0x9d2c5680U;
			y ^= (y << 15) & 0xefc60000U;
			y ^= (y >> 18);
		}
		return y;
	}

	// A float in [0,1)
	public float NextSingle()
	{
		// Keeps the top 24 bits, which a float holds exactly; the largest, 16777215, times
		// 1/16777216 stays just under 1.
		return (NextUInt() >> 8) * (1f / 16777216f);
	}
}
