/*
 * Compresses data into the zlib format and unpacks it again. Compression uses Ionic.Zlib's
 * ZlibStream, which adds the zlib header and checksum trailer around the deflate data.
 * Decompression skips the first two bytes, the zlib header, and inflates the rest with .NET's raw
 * DeflateStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;


namespace JalvaRel.Vibration.Data
{
        public static class CompressionUtils
        {
                public static byte[] DecompressDeflateStream(byte[] input)
                {

                        using (MemoryStream ms = new MemoryStream(input))
                        using (MemoryStream result = new MemoryStream())
                        {
                                // The two skipped bytes are the zlib header, which the raw
                                // DeflateStream cannot parse. The trailing checksum is left
                                // unread, so it is not verified.
                                ms.Seek(2, SeekOrigin.Begin);

                                using (DeflateStream deflateStream = new DeflateStream(ms, CompressionMode.Decompress))
                                {
                                        deflateStream.CopyTo(result);
                                }

                                return result.ToArray();
                        }
                }

                public static byte[] CompressDeflateStream(byte[] data)
                {
                        return Ionic.Zlib.ZlibStream.CompressBuffer(data);
                }
        }
}
