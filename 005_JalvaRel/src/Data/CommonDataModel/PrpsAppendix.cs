using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CommonDataModel
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PrpsAppendixHeader
    {
        public ushort MaxCycle;
        public ushort PhaseResolution;
        public uint ActualPulseCount;
        public float MinAmp;
        public float MaxAmp;
        public int ItemCount;
    }

    /// <summary>
    /// One PRPS pulse: amplitude over the full Int16 range, phase in PhaseResolution steps, cycle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PrpsAppendixItem
    {
        public short Amp;
        public ushort Phase;
        public ushort Cycle;
    }

    /// <summary>
    /// Phase-resolved pulse sequence: the header, then ItemCount items of 6 bytes.
    /// </summary>
    public class PrpsAppendix : IDatasetAppendix
    {
        public PrpsAppendixHeader Header { get; set; }

        public List<PrpsAppendixItem> Items { get; set; } = new List<PrpsAppendixItem>();

        public AppendixType Type => AppendixType.Prps;

        public static PrpsAppendix Parse(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var result = new PrpsAppendix { Header = reader.ReadStruct<PrpsAppendixHeader>() };
                for (var i = 0; i < result.Header.ItemCount; i++)
                    result.Items.Add(reader.ReadStruct<PrpsAppendixItem>());
                return result;
            }
        }

        public byte[] ToArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                var header = Header;
                header.ItemCount = Items.Count;
                writer.WriteStruct(header);
                foreach (var item in Items)
                    writer.WriteStruct(item);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
