/*
 * Packs a sequence of typed data blocks into one 7-Zip-compressed buffer and unpacks it again.
 * Compress writes each block as a 4-byte type, a 4-byte length and the payload, first inflating
 * any payload flagged as deflate-compressed. GetBlocks reads the same layout back, so every block
 * it returns is marked not archived.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;
using JalvaRel.Data.CommonDataModel;
using JalvaRel.Data.CommonDataModel.DeviceMeasurement;

namespace JalvaRel.Data
{
    public class BlockCompressor
    {
        public static byte[] DecompressDeflateStream(byte[] input)
        {
            using (var stream = new MemoryStream(input))
            using (var outputStream = new MemoryStream())
            {
                // The input must start with a two-byte header, as a zlib stream does, because
                // DeflateStream reads only the raw deflate data after it.
                stream.Seek(2, SeekOrigin.Begin);
                using (var decompressionStream = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    decompressionStream.CopyTo(outputStream);
                }
                return outputStream.ToArray();
            }
        }
        public static List<JalvaRel.Data.CommonDataModel.DeviceMeasurement.Block> GetBlocks(byte[] data)
        {
            var decompressed = SevenZipHelper.Decompress(data);
            var result = new List<JalvaRel.Data.CommonDataModel.DeviceMeasurement.Block>();
            using (MemoryStream stream = new MemoryStream(decompressed))
            {
                stream.Position = 0;
                byte[] bytes = new byte[4];
                // Each pass reads one record. BitConverter uses the machine's byte order, which
                // matches how Compress wrote the fields.
                while (stream.Position < stream.Length)
                {
                    stream.Read(bytes, 0, bytes.Length);
                    var block = new JalvaRel.Data.CommonDataModel.DeviceMeasurement.Block()
                    {
                        IsArchived = false,
                        Type = BitConverter.ToInt32(bytes, 0)
                    };
                    stream.Read(bytes, 0, bytes.Length);
                    int length = BitConverter.ToInt32(bytes, 0);
                    byte[] payload = new byte[length];
                    stream.Read(payload, 0, length);
                    block.Data = payload;
                    result.Add(block);
                }
            }
            return result;
        }

        
        
        /// <summary>
        /// The three selectors pull the payload, the type number and the compressed flag from each
        /// item, so any item type can be packed.
        /// </summary>
        public static byte[] Compress<T>(IEnumerable<T> blocks, Func<T, byte[]> dataSelector, Func<T, int> numberSelector, Func<T, bool> compressedSelector)
        {
            using (var memoryStream = new MemoryStream())
            {
                foreach (var item in blocks)
                {
                    var data = dataSelector(item);
                    if(compressedSelector(item))
                        data = DecompressDeflateStream(data);
                    int type = numberSelector(item);
                    lock (memoryStream)
                    {
                        // Record layout is type, then payload length, then payload. A block of
                        // type 3 with 10 bytes of data takes 18 bytes before compression.
                        memoryStream.Write(BitConverter.GetBytes(type), 0, 4);
                        memoryStream.Write(BitConverter.GetBytes(data.Length), 0, 4);
                        memoryStream.Write(data, 0, data.Length);
                    }
                }
                return SevenZipHelper.Compress(memoryStream.ToArray());
            }
        }
    }
}
