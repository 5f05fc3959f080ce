using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.CommonDataModel
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WaveformHeader
    {
        public WaveformSource Source;
        public WaveformRole Role;
        public byte PhaseWindow;
        public byte Reserved;
        public float DT;
        public int AverageCount;
        public int SyncSensorGroupId;
        public long TimestampTicks;
        public double TriggerOffsetNS;
        public int TimestampGroup;
        public float ActualAmpMin;
        public float ActualAmpMax;
        public float ActualPhaseMin;
        public float ActualPhaseMax;
        public int PayloadLength;
    }

    /// <summary>
    /// One waveform: its header and PayloadLength bytes of 16-bit samples.
    /// </summary>
    public class WaveformItem
    {
        public WaveformHeader Header { get; set; }

        public byte[] Payload { get; set; }

        /// <summary>
        /// The 16-bit samples as numbers.
        /// </summary>
        public double[] AsDouble()
        {
            var result = new double[Payload.Length / 2];
            for (var i = 0; i < result.Length; i++)
                result[i] = System.BitConverter.ToInt16(Payload, i * 2);
            return result;
        }
    }

    /// <summary>
    /// Waveforms: int32 count, then each waveform header and payload.
    /// </summary>
    public class WaveformAppendix : IDatasetAppendix
    {
        public List<WaveformItem> Waveform { get; set; } = new List<WaveformItem>();

        public AppendixType Type => AppendixType.Waveform;

        public static WaveformAppendix Parse(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var result = new WaveformAppendix();
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var header = reader.ReadStruct<WaveformHeader>();
                    result.Waveform.Add(new WaveformItem { Header = header, Payload = reader.ReadBytes(header.PayloadLength) });
                }
                return result;
            }
        }

        public byte[] ToArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Waveform.Count);
                foreach (var item in Waveform)
                {
                    var header = item.Header;
                    header.PayloadLength = item.Payload.Length;
                    writer.WriteStruct(header);
                    writer.Write(item.Payload);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
