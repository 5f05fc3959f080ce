/*
 * Holds a spectrum as float samples with a step and a direction, and packs it into a compressed
 * byte array and back. Save and Parse must agree on the layout: one direction byte, four bytes of
 * Step, then four bytes per sample. BitConverter writes in the machine's byte order.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace JalvaRel.Vibration.Data
{
    public class VSpectrum
    {
        public VDirection Direction { get; set; } = VDirection.Undefined;

        public VSpectrum()
        {
        }

        public VSpectrum(float[] data, float step, VDirection direction)
        {
            Data = data;
            Step = step;
            Direction = direction;
        }

        public float Step { get; set; }

        public float[] Data { get; set; }

        public byte[] Save()
        {
            using (var ms = new MemoryStream())
            {
                // The direction enum is narrowed to a single byte, which Parse casts back.
                ms.WriteByte((byte) Direction);

                ms.Write(BitConverter.GetBytes(Step), 0, 4);

                
                // Buffer.BlockCopy counts bytes, hence Length * 4; three samples plus the
                // five-byte header make 17 bytes before compression.
                var data = new byte[Data.Length * 4];
                Buffer.BlockCopy(Data, 0, data, 0, data.Length);

                ms.Write(data, 0, data.Length);
       
                return CompressionUtils.CompressDeflateStream(ms.ToArray());
            }
        }

        public async Task<byte[]> SaveAsync()
        {
            return await Task.Run(() => Save());
        }

        public static VSpectrum Parse(byte[] compressed)
        {
            var data = CompressionUtils.DecompressDeflateStream(compressed);

            
            // The sample count comes from the bytes after the header: 17 bytes give (17 - 5) / 4 =
            // 3 floats.
            var item = new VSpectrum
            {
                Direction = (VDirection) data[0],
                Step = BitConverter.ToSingle(data, 1),
                Data = new float[(data.Length - 5) / 4],
            };

            Buffer.BlockCopy(data, 5, item.Data, 0, data.Length - 5);

            return item;
        }

        public static async Task<VSpectrum> ParseAsync(byte[] compressed)
        {
            return await Task.Run(() => Parse(compressed));
        }
    }
}
