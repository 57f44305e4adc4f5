using System;

namespace RENNONEX.Core.RNG
{
    /// <summary>
    /// Random numbers for the game (thread-safe).
    /// GetNumber: min inclusive, max exclusive (indices, enum values); GetNumberRange: both bounds inclusive; GetNumberRangeF: the same in hundredths (40, 70: 0.40 to 0.70).
    /// </summary>
    public static class CasinoRNG
    {
        public static int GetNumber(int min, int max)
        {
            // min == max returns min. min > max throws.
            return Random.Shared.Next(min, max);
        }

        public static int GetNumberRange(int min, int max)
        {
            // The + 1 makes max itself reachable.
            return Random.Shared.Next(min, max + 1);
        }

        public static double GetNumberRangeF(int min, int max)
        {
            // Steps of 0.01, so (40, 70) gives one of 31 values.
            return GetNumberRange(min, max) / 100.0;
        }
    }
}
