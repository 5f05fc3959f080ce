using System.IO;

namespace JalvaRel.Data.CommonDataModel
{
    /// <summary>
    /// A PRPS appendix and a waveform appendix: int32 length of the PRPS part, the PRPS part, then
    /// the waveform part.
    /// </summary>
    public class PrpsAndWaveformAppendix : IDatasetAppendix
    {
        public PrpsAppendix Prps { get; set; }

        public WaveformAppendix Waveform { get; set; }

        public AppendixType Type => AppendixType.PrpsAndWaveform;

        public static PrpsAndWaveformAppendix Parse(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var prps = PrpsAppendix.Parse(reader.ReadBytes(reader.ReadInt32()));
                var waveform = WaveformAppendix.Parse(reader.ReadBytes(data.Length - (int)reader.BaseStream.Position));
                return new PrpsAndWaveformAppendix { Prps = prps, Waveform = waveform };
            }
        }

        public byte[] ToArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                var prps = Prps.ToArray();
                writer.Write(prps.Length);
                writer.Write(prps);
                writer.Write(Waveform.ToArray());
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
