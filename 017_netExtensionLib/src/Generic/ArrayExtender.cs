/*
 * Adds and strips a parity bit in bit 7 of each byte, using BitArray, whose index 0 is the least
 * significant bit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace netExtensionLib.Generic
{
    public static class ArrayExtender
    {
        public static bool GetBit(this byte b, int bitNumber)
        {
            // E.g. b = 0x05 and bitNumber 2 test mask 0x04 and return true.
            return (b & (1 << bitNumber)) != 0;
        }

        public static bool Calc(this IEnumerable<bool> source)
        {
            // XORs only the first seven values, i.e. bits 0–6 of a byte; the source must hold at
            // least seven.
            bool[] collection = source.ToArray();
            bool? returnValue = false;
            for (int i = 0; i < 7; ++i)
            {
                if (!returnValue.HasValue)
                    returnValue = collection[i];
                else
                    returnValue = returnValue ^ collection[i];
            }

            return returnValue.Value;
        }

        public static byte[] BitArrayToByteArray(BitArray bits)
        {
            var ret = new byte[bits.Length / 8];
            bits.CopyTo(ret, 0);
            return ret;
        }

        public static byte[] To7BitByteArray(this IEnumerable<byte> array)
        {
            var ret = new List<byte>();
            foreach (byte b in array)
            {
                BitArray bits = new BitArray(new byte[] { b });
                // Bit 7 becomes the parity of bits 0–6, making the count of set bits even: 0x01
                // becomes 0x81, 0x03 stays 0x03.
                bits[7] = bits.Cast<bool>().Calc();
                ret.AddRange(BitArrayToByteArray(bits));
            }

            return ret.ToArray();
        }

        public static byte[] From7BitByteArray(this IEnumerable<byte> array)
        {
            var ret = new List<byte>();
            foreach (byte b in array)
            {
                BitArray bits = new BitArray(new byte[] { b });
                // Clears the parity bit only, e.g. 0x81 gives 0x01; the parity is not checked.
                bits[7] = false;
                ret.AddRange(BitArrayToByteArray(bits));
            }

            return ret.ToArray();
        }
    }
}
