using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace JalvaRel.Data
{
    /// <summary>
    /// LZMA in the LZMA SDK's single-stream layout: 5 property bytes, the uncompressed length as an
    /// int64, then the compressed data. The codec is SharpCompress's.
    /// </summary>
    public static class SevenZipHelper
    {
        public static byte[] Compress(byte[] input)
        {
            using (var output = new MemoryStream())
            {
                byte[] properties;
                using (var compressed = new MemoryStream())
                {
                    using (var lzma = LzmaStream.Create(new LzmaEncoderProperties(), false, compressed))
                    {
                        lzma.Write(input, 0, input.Length);
                        properties = lzma.Properties;
                    }
                    output.Write(properties, 0, properties.Length);
                    output.Write(BitConverter.GetBytes((long)input.Length), 0, 8);
                    var data = compressed.ToArray();
                    output.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] input)
        {
            var properties = new byte[5];
            Array.Copy(input, properties, 5);
            var length = BitConverter.ToInt64(input, 5);
            using (var source = new MemoryStream(input, 13, input.Length - 13))
            using (var lzma = LzmaStream.Create(properties, source, input.Length - 13, length, false))
            using (var output = new MemoryStream())
            {
                lzma.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
