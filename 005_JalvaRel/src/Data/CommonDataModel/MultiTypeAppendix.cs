using System.Collections.Generic;
using System.IO;

namespace JalvaRel.Data.CommonDataModel
{
    /// <summary>
    /// Several appendices: int32 count, then per item its AppendixType byte, int32 length and bytes.
    /// Items of a type this reader does not know are skipped.
    /// </summary>
    public class MultiTypeAppendix : IDatasetAppendix
    {
        public List<IDatasetAppendix> Items { get; set; } = new List<IDatasetAppendix>();

        public AppendixType Type => AppendixType.MultiAppendix;

        public static MultiTypeAppendix Parse(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var result = new MultiTypeAppendix();
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var type = (AppendixType)reader.ReadByte();
                    var item = reader.ReadBytes(reader.ReadInt32());
                    switch (type)
                    {
                        case AppendixType.Prps:
                            result.Items.Add(PrpsAppendix.Parse(item));
                            break;
                        case AppendixType.Waveform:
                            result.Items.Add(WaveformAppendix.Parse(item));
                            break;
                        case AppendixType.PrpsAndWaveform:
                            result.Items.Add(PrpsAndWaveformAppendix.Parse(item));
                            break;
                        case AppendixType.FlyMap:
                            result.Items.Add(FlyMapAppendix.Parse(item));
                            break;
                    }
                }
                return result;
            }
        }

        public byte[] ToArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Items.Count);
                foreach (var item in Items)
                {
                    var bytes = item.ToArray();
                    writer.Write((byte)item.Type);
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
