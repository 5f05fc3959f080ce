/*
 * Byte-level helpers for building fixed-size records: Get4DigitVersion parses a dotted version,
 * ToTORROZOTime packs a DateTime into a decimal-digit long, and ToASCIIBytes and ToUnicode write
 * strings into zero-padded fixed-length buffers. Create zero-fills a buffer the size of a struct
 * and hands it to Deserialize.
 */
namespace TORROZO.Conversion.Caldario
{
    using static System.Buffer;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using JalvaRel.Data;

    public static class DatFileUtils
    {
        public static byte[] Get4DigitVersion(string text)
        {
            try
            {
                var vs = text.Trim().Split('.').Select(i => System.Convert.ToByte(i)).ToArray();
                return vs.Length == 4 ? vs : new byte[] {1, 0, 0, 0};
            }
            catch
            {
                return new byte[] {1, 0, 0, 0};
            }
        }

        /// <summary>
        /// With no value given, every byte becomes 0xFF.
        /// </summary>
        public static void Fill(this byte[] array, byte v = 0xFF)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = v;
            }
        }

        /// <summary>
        /// Writes the date as yyyyMMddHHmmssfff digits, which is at most 17 digits and so fits a
        /// long. Returns 0 if parsing fails.
        /// </summary>
        public static long ToTORROZOTime(this System.DateTime t)
        {
            string TimeString(System.DateTime value) =>
                $"{value.Year:d4}{value.Month:d2}{value.Day:d2}{value.Hour:d2}{value.Minute:d2}{value.Second:d2}{value.Millisecond:d3}";

            long.TryParse(TimeString(t), out var v);
            return v;
        }

        /// <summary>
        /// The result is always exactly len bytes: longer text is cut off and shorter text leaves
        /// zero padding. A negative len throws.
        /// </summary>
        public static byte[] ToASCIIBytes(this string t, int len)
        {
            var buffer = new byte[len];
            if (!string.IsNullOrEmpty(t))
            {
                var temp = Encoding.ASCII.GetBytes(t);
                BlockCopy(temp, 0, buffer, 0, System.Math.Min(temp.Length, buffer.Length));
            }

            return buffer;
        }

        /// <summary>
        /// UTF-16 little-endian uses two bytes per char, so an odd len cuts the last char in half:
        /// "AB" with len 3 gives 41 00 42.
        /// </summary>
        public static byte[] ToUnicode(this string t, int len)
        {
            var buffer = new byte[len];
            if (!string.IsNullOrEmpty(t))
            {
                var temp = Encoding.Unicode.GetBytes(t);
                BlockCopy(temp, 0, buffer, 0, System.Math.Min(temp.Length, buffer.Length));
            }

            return buffer;
        }

        public static T Create<T>()
            where T : struct
        {
            var buffer = new byte[Marshal.SizeOf(typeof(T))];
            return buffer.Deserialize<T>();
        }
    }
}
