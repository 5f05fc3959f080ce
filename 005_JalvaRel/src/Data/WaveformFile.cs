/*
 * Stores a waveform as a marshalled WaveformFileHeader followed by raw 4-byte floats. ToByteArray
 * builds such a blob from samples, units and rate, and Parse reads one back into a WaveformFile.
 */
using System;

namespace JalvaRel.Data
{
    public class WaveformFile
    {
        public WaveformFileHeader Header;

        private WaveformFile()
        {
        }

        public float[] Samples { get; set; }

        public static byte[] ToByteArray(WaveformUniys units, double samplingRate, float[] data)
        {
            // Starts from a header deserialized from zero bytes, then sets only the count, rate,
            // float type and units.
            var header = Extensions.Deserialize<WaveformFileHeader>(new byte[System.Runtime.InteropServices.Marshal.SizeOf<WaveformFileHeader>()]);
            header.SampleCount = data.Length;
            header.SamplingRate = samplingRate;
            header.WaveformDataType = WaveformDataType.Float;
            header.WaveformUniys = units;
            using (var outStream = new System.IO.MemoryStream())
            {
                var headerBytes = Extensions.Serialize(header);
                outStream.Write(headerBytes, 0, headerBytes.Length);
                var samples = new byte[data.Length * 4];
                // Floats are copied as raw bytes in machine byte order, 4 per sample, directly
                // after the header.
                Buffer.BlockCopy(data, 0, samples, 0, samples.Length);
                outStream.Write(samples, 0, samples.Length);
                return outStream.ToArray();
            }
        }

        public static WaveformFile Parse(byte[] source)
        {
            var file = new WaveformFile();
            using (var inStream = new System.IO.MemoryStream(source))
            {
                var headerBytes = new byte[System.Runtime.InteropServices.Marshal.SizeOf<WaveformFileHeader>()];
                inStream.Read(headerBytes, 0, headerBytes.Length);
                file.Header = Extensions.Deserialize<WaveformFileHeader>(headerBytes);
                // Only Float data is read; for any other type, Samples stays null. The count is
                // checked against the bytes left after the header, so 10 samples need at least 40
                // bytes, and a negative or too-large count throws InvalidDataException.
                if (file.Header.WaveformDataType == WaveformDataType.Float)
                {
                    long sampleCount = file.Header.SampleCount;
                    if (sampleCount < 0 || sampleCount > (inStream.Length - inStream.Position) / 4)
                    {
                        throw new System.IO.InvalidDataException("Sample count in waveform header does not match the data length.");
                    }
                    var buffer = new byte[file.Header.SampleCount * 4];
                    inStream.Read(buffer, 0, buffer.Length);
                    file.Samples = new float[buffer.Length / 4];
                    Buffer.BlockCopy(buffer, 0, file.Samples, 0, buffer.Length);
                }
            }
            return file;
        }
    }
}
