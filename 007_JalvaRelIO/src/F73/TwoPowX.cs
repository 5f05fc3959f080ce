/*
 * Bit helpers for decoding register words: GetBit reads one bit of a 16-bit value, ToSiggned
 * reinterprets its 16 bits as a short, and TwoPowX returns 2^0 to 2^31 from a table built once.
 */
using System;

namespace JalvaRel.IO.F73
{
    static class BitOperations
    {
        public static bool GetBit(this ushort value, int bit)
        {
            var bits = new System.Collections.BitArray(BitConverter.GetBytes(value));
            return bits[bit];
        }

        /// <summary>
        /// For example, raw 65535 becomes -1.
        /// </summary>
        public static short ToSiggned(this ushort value) => BitConverter.ToInt16(BitConverter.GetBytes(value), 0);
    }
    
    static class TwoPowX
    {
        static TwoPowX()
        {
            pows = new uint[32];
            for (var i = 0; i < pows.Length; i++)
            {
                var value = (uint)Math.Pow(2, i);
                pows[i] = value;
            }
        }

        private static uint[] pows;

        public static uint TwoPow(int pow) => pows[pow];
    }
}
