/*
 * Helpers that combine, slice and pack BitArray bits, and read single bits of a ushort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JalvaRel.Data.R2200 {
	internal static class Extensins
    {
        /// <summary>
        /// Appends other after array, then pads with false until there are lenght bits; a result
        /// already longer than lenght is kept whole.
        /// </summary>
        public static BitArray Join(this BitArray array, BitArray other, int lenght)
        {
            var res = array.Cast<bool>().ToList();
            res.AddRange(other.Cast<bool>().ToList());
            while(res.Count < lenght)
            {
                res.Add(false);
            }
            return new BitArray(res.ToArray());
        }
        /// <summary>
        /// Copies count bits from start into the front of a total-length array, leaving the rest
        /// false; a count above total throws.
        /// </summary>
        public static BitArray GetRange(this BitArray bits, int start, int count, int total)
        {
            bool[] res = new bool[total];
            int j = 0;
            for(int i = start; i < start + count;i++)
            {
                res[j] = bits[i];
                j++;
            }
            return new BitArray(res);
        }
        public static byte[] ToByteArray(this BitArray bits)
        {
            // Rounds up to whole bytes, e.g. 10 bits give 2 bytes.
            byte[] res = new byte[(bits.Length + 7) / 8];
            bits.CopyTo(res, 0);
            return res;
        }
        public static bool GetBit(this ushort value, int bit)
        {
            // The bit index follows BitConverter byte order, so bit 0 is the low bit on
            // little-endian machines.
            BitArray bits = new BitArray(BitConverter.GetBytes(value));
            return bits[bit];
        }
	}
}
