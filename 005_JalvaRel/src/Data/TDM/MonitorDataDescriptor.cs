using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// One monitoring record of a device: time, mains frequency, climate, phase shift, divider and
    /// its channels. Save and Load use a little-endian record: time ticks, Freq, Temperature,
    /// Humidity, PhShift, stMonitorDataAdditionlal (Devider, Sequence = NumOfPart), channel count,
    /// then per channel its values, stMonitorDataAdditionlalChannel, pulse count and stBriefPulse
    /// items.
    /// </summary>
    public class MonitorDataDescriptor
    {
        public DateTime Time { get; set; }

        public double Freq { get; set; }

        public int Temperature { get; set; }

        public int Humidity { get; set; }

        public double PhShift { get; set; }

        public byte Divider { get; set; }

        public byte NumOfPart { get; set; }

        public List<MonitorData> Data { get; set; } = new List<MonitorData>();

        /// <summary>
        /// Reflectograms read with this record, if any; not part of Save.
        /// </summary>
        public OnlineTDRCollection Tdr { get; set; }

        public byte[] Save()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Time.Ticks);
                writer.Write(Freq);
                writer.Write(Temperature);
                writer.Write(Humidity);
                writer.Write(PhShift);
                writer.Write(new stMonitorDataAdditionlal { Devider = Divider, Sequence = NumOfPart }.Serialize());
                writer.Write(Data.Count);
                foreach (var channel in Data)
                {
                    writer.Write(channel.Channel);
                    writer.Write(channel.IsEnabled);
                    writer.Write(channel.IsReady);
                    writer.Write(channel.IsUHF);
                    writer.Write(channel.FilteredPulseCount);
                    writer.Write(channel.PulseCount);
                    writer.Write(channel.PDI);
                    writer.Write(channel.ScaleBase);
                    writer.Write(channel.ScaleFactor);
                    writer.Write(channel.RatedVoltage);
                    writer.Write(channel.Sens);
                    writer.Write((ushort)channel.Phase);
                    writer.Write(channel.SinCount);
                    writer.Write(new stMonitorDataAdditionlalChannel { MeasurementType = channel.MeasurementType }.Serialize());
                    writer.Write(channel.Pulses.Count);
                    foreach (var pulse in channel.Pulses)
                    {
                        writer.Write(new stBriefPulse
                        {
                            SinCount = pulse.SinCount,
                            IsNegative = pulse.IsNegative ? (byte)1 : (byte)0,
                            Amp = pulse.Amp,
                            Phase = pulse.Phase
                        }.Serialize());
                    }
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static MonitorDataDescriptor Load(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                var result = new MonitorDataDescriptor
                {
                    Time = new DateTime(reader.ReadInt64()),
                    Freq = reader.ReadDouble(),
                    Temperature = reader.ReadInt32(),
                    Humidity = reader.ReadInt32(),
                    PhShift = reader.ReadDouble()
                };
                var additional = reader.ReadBytes(Marshal.SizeOf<stMonitorDataAdditionlal>()).Deserialize<stMonitorDataAdditionlal>();
                result.Divider = additional.Devider;
                result.NumOfPart = additional.Sequence;
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var channel = new MonitorData(reader.ReadUInt32())
                    {
                        Parent = result,
                        IsEnabled = reader.ReadBoolean(),
                        IsReady = reader.ReadBoolean(),
                        IsUHF = reader.ReadBoolean(),
                        FilteredPulseCount = reader.ReadUInt16(),
                        PulseCount = reader.ReadUInt16(),
                        PDI = reader.ReadDouble(),
                        ScaleBase = reader.ReadDouble(),
                        ScaleFactor = reader.ReadDouble(),
                        RatedVoltage = reader.ReadDouble(),
                        Sens = reader.ReadDouble(),
                        Phase = (ChannelPhase)reader.ReadUInt16(),
                        SinCount = reader.ReadUInt16()
                    };
                    channel.MeasurementType = reader.ReadBytes(Marshal.SizeOf<stMonitorDataAdditionlalChannel>())
                        .Deserialize<stMonitorDataAdditionlalChannel>().MeasurementType;
                    var pulses = reader.ReadInt32();
                    var pulseSize = Marshal.SizeOf<stBriefPulse>();
                    for (var p = 0; p < pulses; p++)
                    {
                        var raw = reader.ReadBytes(pulseSize).Deserialize<stBriefPulse>();
                        channel.Pulses.Add(new BriefPulse(channel)
                        {
                            SinCount = raw.SinCount,
                            IsNegative = raw.IsNegative != 0,
                            Amp = (float)raw.Amp,
                            Phase = (float)raw.Phase
                        });
                    }
                    result.Data.Add(channel);
                }
                return result;
            }
        }
    }
}
