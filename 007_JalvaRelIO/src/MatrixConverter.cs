using JalvaRel.Data;
using JalvaRel.Data.TDM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JalvaRel.IO
{
    /// <summary>
    /// Builds the phase-resolved (PRPD) matrices of a recording from its monitor records, one per
    /// enabled channel, and stores them as the recording's footer. The footer is an int matrix
    /// count, then per matrix: Channel, IsHf, MeasurementType, ChannelPhase, Freq, RatedVoltage,
    /// Sens, MeasurementLenght, PDI, Amplitude, MinAmp, MaxAmp, Mx, My, item count and the items
    /// (X, Y, Count), little-endian.
    /// </summary>
    public class MatrixConverter
    {
        /// <summary>
        /// Phase cells over one period.
        /// </summary>
        public const int MX = 256;

        /// <summary>
        /// Amplitude cells between the smallest and largest pulse.
        /// </summary>
        public const int MY = 128;

        private readonly SortedDictionary<uint, ChannelAccumulator> _channels = new SortedDictionary<uint, ChannelAccumulator>();

        private class ChannelAccumulator
        {
            public MonitorData Last;
            public double Freq;
            public double Length;
            public double PdiSum;
            public int Records;
            public readonly List<KeyValuePair<float, float>> Pulses = new List<KeyValuePair<float, float>>();
        }

        /// <summary>
        /// Adds the pulses of every enabled channel whose number is below maxChannelNumber.
        /// </summary>
        public void Append(MonitorDataDescriptor descriptor, int maxChannelNumber)
        {
            if (descriptor?.Data == null) return;

            foreach (var data in descriptor.Data.Where(d => d != null && d.IsEnabled && d.Channel < maxChannelNumber))
            {
                if (!_channels.TryGetValue(data.Channel, out var acc))
                {
                    acc = new ChannelAccumulator();
                    _channels.Add(data.Channel, acc);
                }

                acc.Last = data;
                acc.Freq = descriptor.Freq;
                acc.Records++;
                acc.PdiSum += data.PDI;
                // A record spans SinCount mains periods.
                if (descriptor.Freq > 0) acc.Length += data.SinCount / descriptor.Freq;
                foreach (var pulse in data.Pulses)
                {
                    acc.Pulses.Add(new KeyValuePair<float, float>(pulse.Phase, pulse.ActualAmplitude));
                }
            }
        }

        private MatrixCollection ToMatrixCollection()
        {
            var result = new MatrixCollection(null);
            foreach (var pair in _channels)
            {
                var acc = pair.Value;
                var matrix = new DevicePdMatrix(result)
                {
                    Channel = (int)pair.Key,
                    IsEnabled = true,
                    MeasurementType = acc.Last.MeasurementType,
                    IsHf = !acc.Last.IsUHF,
                    ChannelPhase = acc.Last.Phase,
                    Freq = acc.Freq,
                    RatedVoltage = acc.Last.RatedVoltage,
                    Sens = acc.Last.Sens,
                    MeasurementLenght = acc.Length,
                    PDI = acc.PdiSum / acc.Records,
                    Mx = MX,
                    My = MY
                };

                if (acc.Pulses.Count > 0)
                {
                    matrix.MinAmp = acc.Pulses.Min(p => p.Value);
                    matrix.MaxAmp = acc.Pulses.Max(p => p.Value);
                    matrix.Amplitude = acc.Pulses.Max(p => Math.Abs(p.Value));
                    // One amplitude alone still needs a range to be binned against.
                    if (matrix.MaxAmp <= matrix.MinAmp) matrix.MaxAmp = matrix.MinAmp + 1;

                    var cells = new int[MX, MY];
                    foreach (var p in acc.Pulses)
                    {
                        var x = (int)(((p.Key % 360) + 360) % 360 / 360.0 * MX);
                        if (x >= MX) x = MX - 1;
                        var y = (int)Math.Round((p.Value - matrix.MinAmp) / (matrix.MaxAmp - matrix.MinAmp) * (MY - 1));
                        cells[x, y]++;
                    }

                    for (int x = 0; x < MX; x++)
                        for (int y = 0; y < MY; y++)
                            if (cells[x, y] != 0)
                                matrix.Items.Add(new DevicePdMatrixItem { X = x, Y = y, Count = cells[x, y] });
                }

                result.Add(matrix);
            }

            return result;
        }

        public byte[] ToByteArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                var matrices = ToMatrixCollection();
                writer.Write(matrices.Count);
                foreach (var matrix in matrices)
                {
                    writer.Write(matrix.Channel);
                    writer.Write(matrix.IsHf);
                    writer.Write((byte)matrix.MeasurementType);
                    writer.Write((ushort)matrix.ChannelPhase);
                    writer.Write(matrix.Freq);
                    writer.Write(matrix.RatedVoltage);
                    writer.Write(matrix.Sens);
                    writer.Write(matrix.MeasurementLenght);
                    writer.Write(matrix.PDI);
                    writer.Write(matrix.Amplitude);
                    writer.Write(matrix.MinAmp);
                    writer.Write(matrix.MaxAmp);
                    writer.Write(matrix.Mx);
                    writer.Write(matrix.My);
                    var items = ((DevicePdMatrix)matrix).Items;
                    writer.Write(items.Count);
                    foreach (var item in items)
                    {
                        writer.Write(item.X);
                        writer.Write(item.Y);
                        writer.Write(item.Count);
                    }
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static MatrixCollection Parse(byte[] raw)
        {
            var result = new MatrixCollection(null);
            using (var reader = new BinaryReader(new MemoryStream(raw)))
            {
                var count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    var matrix = new DevicePdMatrix(result) { IsEnabled = true, Channel = reader.ReadInt32() };
                    var isHf = reader.ReadBoolean();
                    matrix.MeasurementType = (MeasurementType)reader.ReadByte();
                    matrix.IsHf = isHf;
                    matrix.ChannelPhase = (ChannelPhase)reader.ReadUInt16();
                    matrix.Freq = reader.ReadDouble();
                    matrix.RatedVoltage = reader.ReadDouble();
                    matrix.Sens = reader.ReadDouble();
                    matrix.MeasurementLenght = reader.ReadDouble();
                    matrix.PDI = reader.ReadDouble();
                    matrix.Amplitude = reader.ReadDouble();
                    matrix.MinAmp = reader.ReadDouble();
                    matrix.MaxAmp = reader.ReadDouble();
                    matrix.Mx = reader.ReadInt32();
                    matrix.My = reader.ReadInt32();
                    var items = reader.ReadInt32();
                    for (int j = 0; j < items; j++)
                    {
                        matrix.Items.Add(new DevicePdMatrixItem { X = reader.ReadInt32(), Y = reader.ReadInt32(), Count = reader.ReadInt32() });
                    }
                    result.Add(matrix);
                }
            }
            return result;
        }
    }
}
