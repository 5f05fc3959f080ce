/*
 * Packs a typed reading into a JSON record holding a tag id, a ProviderDataType code and the raw
 * bytes as Base64 text, and reads scalar readings back as a double. Each typed factory turns its
 * value into bytes, using BitConverter or a direct copy, and passes them to Create, which does the
 * Base64 encoding. GetDouble reverses this, choosing the decoder from Type. No factory sets
 * PositionId, so it stays 0 unless a caller assigns it.
 */
using System;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace JalvaRel.Vibration.Data.Api
{
    public class VValueJson
    {
        [JsonPropertyName("tagid")]
        public long TagId { get; set; }

        [JsonPropertyName("type")]
        public int Type { get; set; }

        [JsonPropertyName("value")]
        public string Value { get; set; }

        [JsonPropertyName("positionid")]
        public int PositionId { get; set; }

        /// <summary>
        /// The byte array must not be null, since Convert.ToBase64String throws on null.
        /// </summary>
        public static VValueJson Create(long tagId, int type, byte[] value)
        {
            return new VValueJson
            {
                TagId = tagId,
                Type = type,
                Value = Convert.ToBase64String(value)
            };
        }

        public double? GetDouble()
        {
            // A null or empty Value returns null before any decoding is tried.
            if (string.IsNullOrEmpty(Value)) return null;
            // Type is narrowed to short, the underlying type of ProviderDataType; for example,
            // Type 3 selects the Short case.
            switch ((ProviderDataType)(short)Type)
            {
                case ProviderDataType.Float:
                    {
                        // BitConverter reads the first four bytes in the machine's byte order, the
                        // same order the factories use to write them.
                        return BitConverter.ToSingle(Convert.FromBase64String(Value), 0);
                    }
                case ProviderDataType.Byte:
                    {
                        return Convert.FromBase64String(Value)[0];
                    }
                case ProviderDataType.SByte:
                    {
                        return (sbyte)Convert.FromBase64String(Value)[0];
                    }
                case ProviderDataType.Short:
                    {
                        return BitConverter.ToInt16(Convert.FromBase64String(Value), 0);
                    }
                case ProviderDataType.UShort:
                    {
                        return BitConverter.ToUInt16(Convert.FromBase64String(Value), 0);
                    }
                // Array and spectrum codes, and any unknown code, give null because they have no
                // single scalar value.
                default:
                    return null;
            }
        }

        public static VValueJson CreateFloat(long tagId, float value)
        {
            return Create(tagId, (int)ProviderDataType.Float, BitConverter.GetBytes(value));
        }

        public static VValueJson CreateShort(long tagId, short value)
        {
            return Create(tagId, (int)ProviderDataType.Short, BitConverter.GetBytes(value));
        }

        public static VValueJson CreateUShort(long tagId, ushort value)
        {
            return Create(tagId, (int)ProviderDataType.UShort, BitConverter.GetBytes(value));
        }

        public static VValueJson CreateSByte(long tagId, sbyte value)
        {
            // The sbyte's bit pattern is stored as-is, so -1 is written as 0xFF and the SByte case
            // in GetDouble turns it back into -1.
            return Create(tagId, (int)ProviderDataType.SByte, new[] { (byte)value });
        }

        public static VValueJson CreateByte(long tagId, byte value)
        {
            return Create(tagId, (int)ProviderDataType.Byte, new[] { value });
        }

        public static VValueJson CreateByteArray(long tagId, byte[] value)
        {
            return Create(tagId, (int)ProviderDataType.ByteArray, value);
        }

        public static VValueJson CreateFloatArray(long tagId, float[] value)
        {
            // Each float takes four bytes, so three floats give a 12-byte buffer, copied in memory
            // order.
            byte[] raw = new byte[value.Length * 4];
            Buffer.BlockCopy(value, 0, raw, 0, raw.Length);
            return Create(tagId, (int)ProviderDataType.FloatArray, raw);
        }

        public static VValueJson CreateFloatSpectrum(long tagId, VSpectrum value)
        {
            return Create(tagId, (int)ProviderDataType.FloatSpectrum, value.Save());
        }

        public static async Task<VValueJson> CreateFloatSpectrumAscync(long tagId, VSpectrum value)
        {
            // The spectrum is serialized asynchronously before its bytes are Base64-encoded.
            return Create(tagId, (int)ProviderDataType.FloatSpectrum, await value.SaveAsync());
        }
    }
}
