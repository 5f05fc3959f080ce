/*
 * Rounds to one decimal above 100, else to four: 123.456 gives 123.5, and 0.123456 gives 0.1235.
 */
using System;

namespace JalvaRel.Vibration.Data
{
    public static class RoundTools
    {
        public static double RoundValue(this double value)
        {
            return value > 100 ? Math.Round(value, 1) : Math.Round(value, 4);
        }
    }
}
