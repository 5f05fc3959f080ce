using System.Collections.Generic;

namespace JalvaRel.Data
{
    /// <summary>
    /// Byte-array and struct conversions under the name the JalvaRel code and its users call; the
    /// work is done by netExtensionLib.Std.Extensions.
    /// </summary>
    public static class Extensions
    {
        public static T Deserialize<T>(this byte[] data)
        {
            return netExtensionLib.Std.Extensions.Deserialize<T>(data);
        }

        public static T Deserialize<T>(this IEnumerable<byte> data)
        {
            return netExtensionLib.Std.Extensions.Deserialize<T>(data);
        }

        public static byte[] Serialize<T>(this T value)
        {
            return netExtensionLib.Std.Extensions.Serialize(value);
        }
    }
}
