/*
 * Same byte-level helpers for fixed-size records: dotted-version parsing, DateTime packed into a
 * digit long, strings written into zero-padded fixed-length buffers, and a zero-filled struct
 * built through Deserialize. Compared with the Caldario copy, this one adds CheckPrpb, which gives
 * an all-zero byte array a nonzero first entry, and makes Fill ignore null arrays.
 */
namespace TORROZO.Conversion.Utils
{
    using static System.Buffer;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using JalvaRel.Data;

    public static class DatFileUtils
    {
        /// <summary>
        /// Bytes are unsigned, so "&lt;= 0" only matches zero. If any byte is nonzero, the method
        /// returns at the first one. If every byte is zero, prob[0] becomes 100, so {0,0,0} turns
        /// into {100,0,0}. Null or empty arrays are left as they are.
        /// </summary>
        public static void CheckPrpb(this byte[] prob)
        {
            if (prob == null || prob.Length == 0)
            {
                return;
            }
            for (var i = 0; i < prob.Length; i++)
            {
                if (prob[i] <= 0)
                {
                    continue;
                }
                return;
            }
            prob[0] = 100;
        }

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
        /// A null array does nothing here, and any exception inside is swallowed.
        /// </summary>
        public static void Fill(this byte[] array, byte v = 0xFF)
        {
            try
            {
                if (array == null)
                {
                    return;
                }
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = v;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The yyyyMMddHHmmssfff digits have at most 17 digits, so they fit a long. Returns 0 if
        /// parsing fails.
        /// </summary>
        public static long ToTORROZOTime(this System.DateTime t)
        {
            string TimeString(System.DateTime value) =>
                $"{value.Year:d4}{value.Month:d2}{value.Day:d2}{value.Hour:d2}{value.Minute:d2}{value.Second:d2}{value.Millisecond:d3}";
            long.TryParse(TimeString(t), out var v);
            return v;
        }

        private static readonly Encoding UNICODE = Encoding.Unicode;

        /// <summary>
        /// Truncates or zero-pads to exactly len bytes.
        /// </summary>
        public static byte[] ToASCIIBytes(this string t, int len)
        {
            var buffer = new byte[len];
            if (!string.IsNullOrEmpty(t))
            {
                var temp = Encoding.ASCII.GetBytes(t);
                BlockCopy(temp, 0, buffer, 0, System.Math.Min(temp.Length, len));
            }
            return buffer;
        }

        /// <summary>
        /// Two bytes per char, so an odd len splits the final char.
        /// </summary>
        public static byte[] ToUnicode(this string t, int len)
        {
            var buffer = new byte[len];
            if (!string.IsNullOrEmpty(t))
            {
                var temp = UNICODE.GetBytes(t);
                BlockCopy(temp, 0, buffer,0, System.Math.Min(temp.Length, len));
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
