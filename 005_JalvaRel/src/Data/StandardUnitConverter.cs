/*
 * Converts between dBµV and millivolts with mV = 10^(dB / 20) / 1000. Example: 60 dBµV is 1 mV.
 * The checked variants cap the result at 10000 mV, which is reached at 140 dBµV.
 */
using System;
using System.Runtime.CompilerServices;

namespace JalvaRel.Data
{
    public static class StandardUnitConverter
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ConvertDBuVToMv(this double amp)
        {
            return Math.Min(amp.ConvertDBuVToMvUnchecked(), 10000.0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ConvertDBuVToMvUnchecked(this double amp)
        {
            return Math.Pow(10, amp / 20.0) / 1000.0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ConvertMvToDBuVUnchecked(this double amp)
        {
            // Inverse of the unchecked conversion: 1 mV gives 60. Zero gives negative infinity,
            // and negative input gives NaN.
            return (20) * Math.Log10(amp * 1000.0);
        }

        /// <summary>
        /// Dividing by 20.0 widens amp to double, so this matches the double overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ConvertDBuVToMv(this float amp)
        {
            return Math.Min(Math.Pow(10, amp / 20.0) / 1000.0, 10000.0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ConvertDBuVToMvUnchecked(this float amp)
        {
            return Math.Pow(10, amp / 20.0) / 1000.0;
        }
    }
}
