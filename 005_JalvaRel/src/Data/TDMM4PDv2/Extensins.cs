/*
 * Bit helpers: join and slice BitArrays with false padding, pack bits into bytes, and test one bit
 * of a 16-bit word.
 */
namespace JalvaRel.Data.TDMM4PDv2
{
    using System.Collections;
    using System.Linq;

    internal static class Extensins
    {
        public static BitArray Join(this BitArray array, BitArray other, int lenght)
        {
            var L = array.Cast<bool>().ToList();
            L.AddRange(other.Cast<bool>().ToList());
            while (L.Count < lenght) L.Add(false);
            return new BitArray(L.ToArray());
        }
        public static BitArray GetRange(this BitArray bits, int start, int count, int total)
        {
            // total must be at least count; positions from count onward stay false.
            var L = new bool[total];
            var J = 0;
            for (int i = start; i < (start + count); i++)
            {
                L[J] = bits[i];
                J++;
            }
            return new BitArray(L);
        }
        public static byte[] ToByteArray(this BitArray bits)
        {
            // Rounds up, so 10 bits need 2 bytes.
            var arr = new byte[(bits.Length + 7) / 8];
            bits.CopyTo(arr, 0);
            return arr;
        }
        public static bool GetBit(this ushort value, int bit)
        {
            var bits = new BitArray(System.BitConverter.GetBytes(value));
            return bits[bit];
        }
    }
}
