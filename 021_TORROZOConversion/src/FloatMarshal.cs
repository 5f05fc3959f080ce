using System;

namespace TORROZO.Conversion
{
    /// <summary>
    /// The 4-byte float fields of the DAT records; NaN is written as four 255 bytes.
    /// </summary>
    public static class FloatMarshal
    {
        public static byte[] ToBytes(this float value)
        {
            if (float.IsNaN(value))
                return new byte[] { 255, 255, 255, 255 };
            return BitConverter.GetBytes(value);
        }

        public static float ToFloat(this byte[] data)
        {
            return BitConverter.ToSingle(data, 0);
        }
    }
}
