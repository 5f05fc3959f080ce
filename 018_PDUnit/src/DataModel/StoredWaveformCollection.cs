using System;
using System.Collections.Generic;
using System.IO;

namespace PDUnit.DataModel
{
    /// <summary>
    /// Waveforms recorded with a measurement, saved beside it (.mswc): for each, the channel, the
    /// sample rate (Hz), the time and the samples. File: Int32 count, then per waveform Int32
    /// channel, Double sample rate, Int64 ticks, Int32 sample count, Single samples.
    /// </summary>
    public class StoredWaveformCollection
    {
        public List<StoredWaveform> Items { get; } = new List<StoredWaveform>();

        public byte[] ToByteArray()
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                w.Write(Items.Count);
                foreach (var item in Items)
                {
                    w.Write(item.Channel);
                    w.Write(item.SampleRate);
                    w.Write(item.Time.Ticks);
                    w.Write(item.Samples.Length);
                    foreach (var s in item.Samples)
                        w.Write(s);
                }
                w.Flush();
                return ms.ToArray();
            }
        }

        public static StoredWaveformCollection Parse(byte[] data)
        {
            var result = new StoredWaveformCollection();
            using (var r = new BinaryReader(new MemoryStream(data)))
            {
                var count = r.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var item = new StoredWaveform
                    {
                        Channel = r.ReadInt32(),
                        SampleRate = r.ReadDouble(),
                        Time = new DateTime(r.ReadInt64()),
                    };
                    item.Samples = new float[r.ReadInt32()];
                    for (var j = 0; j < item.Samples.Length; j++)
                        item.Samples[j] = r.ReadSingle();
                    result.Items.Add(item);
                }
            }
            return result;
        }
    }

    public class StoredWaveform
    {
        public int Channel { get; set; }
        public double SampleRate { get; set; }
        public DateTime Time { get; set; }
        public float[] Samples { get; set; } = new float[0];
    }
}
