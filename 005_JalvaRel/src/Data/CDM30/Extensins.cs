/*
 * BitArray extension helpers: concatenating with zero padding, copying a bit range, packing bits
 * into bytes and reading one bit of a ushort.
 */
namespace JalvaRel.Data.CDM30 {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    internal static class Extensins {
        public static BitArray Join(this BitArray array, BitArray other, int lenght) {
            List<bool> temp = array.Cast<bool>().ToList();
            temp.AddRange(other.Cast<bool>().ToList());
            // Padding only extends, so a result longer than lenght is kept whole; 3 bits joined
            // with 2 bits and lenght 8 gives 8 bits.
            while (temp.Count < lenght) {
                temp.Add(false);
            }

            return new BitArray(temp.ToArray());
        }

        public static BitArray GetRange(this BitArray bits, int start, int count, int total) {
            // total must be at least count; positions past count stay false.
            var temp = new bool[total];
            var j = 0;
            for (var i = start; i < (start + count); i++) {
                temp[j] = bits[i];
                j++;
            }

            return new BitArray(temp);
        }

        public static byte[] ToByteArray(this BitArray bits) {
            // Rounds up, so 9 bits need 2 bytes.
            var temp = new byte[(bits.Length + 7) / 8];
            bits.CopyTo(temp, 0);

            return temp;
        }

        public static bool GetBit(this ushort value, int bit) {
            // The bytes come in machine order, so on little-endian hardware bit 0 is the lowest
            // bit; bit must be 0 to 15.
            var temp = new BitArray(BitConverter.GetBytes(value));
            return temp[bit];
        }
    }
}
