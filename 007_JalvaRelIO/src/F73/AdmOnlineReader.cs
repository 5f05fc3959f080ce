using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using JalvaRel.Data;
using JalvaRel.Data.Online;
using JalvaRel.Data.TDM;

namespace JalvaRel.IO.F73
{
    /// <summary>
    /// Online reader of the ADM9 (and, through TDMOILOnlineReader, the TDMOIL). The device keeps
    /// one frame ready: its length in bytes in two holding registers from DATALENGTH_REGISTER (low
    /// word first, 0 while no frame is ready); custom command 0x8061 reads it. A frame is an
    /// stCommonHeader, EnabledChannels stChannelHeader records, then per channel a data block of
    /// 16-bit amplitudes, POINTPERSINUS points per mains period; a nonzero point is a pulse.
    /// Channels are measured six at a time: group g holds channels 6g..6g+5.
    /// </summary>
    public class AdmOnlineReader : DefaultMonitoringDataReader, IMonitoringDataReaderGroup
    {
        protected static readonly int HEADERSIZE = Marshal.SizeOf<stCommonHeader>();
        protected static readonly int CHANNELSIZE = Marshal.SizeOf<stChannelHeader>();
        /// <summary>
        /// Points of a data block per mains period.
        /// </summary>
        protected const int POINTPERSINUS = 128;
        /// <summary>
        /// Points a UHF pulse is spread over in phase.
        /// </summary>
        protected const int UHF_OF = 3;
        protected const ushort DATALENGTH_REGISTER = 11005;
        protected const int CHANNELS_IN_GROUP = 6;

        public DataReaderGroupCollection CurrentGroupSettings { get; set; }

        public void SetGroupId(int groupId)
        {
            if (CurrentGroupSettings != null)
                CurrentGroupSettings.SelectedGroupId = groupId;
        }

        /// <summary>
        /// Reads the frame header for the device's channel count and makes groups of six;
        /// null when the header can't be read.
        /// </summary>
        public virtual DataReaderGroupCollection GetGroupSettings()
        {
            try
            {
                lock (_lock)
                {
                    var data = Function73Reader.CustomCommand(SlaveAddress, Master, 0, 0, (uint)HEADERSIZE, 0x8061);
                    if (data == null || data.Length < HEADERSIZE) return null;
                    var common = data.Take(HEADERSIZE).ToArray().Deserialize<stCommonHeader>();
                    var result = new DataReaderGroupCollection();
                    for (uint ch = 0; ch < common.AllChannelCount; ch++)
                    {
                        var groupId = (ushort)(ch / CHANNELS_IN_GROUP);
                        if (!result.Groups.TryGetValue(groupId, out var group))
                        {
                            group = new DataReaderGroup(groupId);
                            result.Groups.Add(groupId, group);
                        }
                        group.Channels.Add(ch % CHANNELS_IN_GROUP, new DataReaderChannel(ch, false));
                    }
                    return result;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Maps value linearly from [min, max] to [minScale, maxScale], clamped; a NaN or infinite
        /// result gives minScale.
        /// </summary>
        protected static float Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var ret = minScale + ((value - min) / (max - min)) * (maxScale - minScale);
            if (double.IsNaN(ret) || double.IsInfinity(ret)) return (float)minScale;
            if (ret < minScale) return (float)minScale;
            if (ret > maxScale) return (float)maxScale;
            return (float)ret;
        }

        protected override void TryRead()
        {
            lock (_lock)
            {
                try
                {
                    var len = Master?.ReadHoldingRegisters(SlaveAddress, DATALENGTH_REGISTER, 2);
                    if (len == null || len.Length < 2) return;
                    var desc = ReadData(len[0] + ((uint)len[1] << 16));
                    if (desc != null)
                        OnNewDataAndReadBattery(new Core.RegisterMap(), desc);
                }
                catch (Exception exc)
                {
                    OutDebugMessage(exc);
                }
            }
        }

        /// <summary>
        /// Reads and parses a frame of len bytes; channels outside the selected group are left
        /// out. Null for no frame or a frame that does not parse.
        /// </summary>
        protected virtual MonitorDataDescriptor ReadData(uint len)
        {
            try
            {
                lock (_lock)
                {
                    if (len == 0) return null;
                    var data = Function73Reader.CustomCommand(SlaveAddress, Master, 0, 0, len, 0x8061);
                    if (data == null || data.Length != (int)len) return null;

                    var group = CurrentGroupSettings != null && CurrentGroupSettings.Groups.TryGetValue((ushort)CurrentGroupSettings.SelectedGroupId, out var g) ? g : null;
                    var timestamp = DateTime.Now;
                    using (var stream = new MemoryStream(data))
                    {
                        var headerBuffer = new byte[HEADERSIZE];
                        stream.Read(headerBuffer, 0, headerBuffer.Length);
                        var common = headerBuffer.Deserialize<stCommonHeader>();
                        var descriptor = new MonitorDataDescriptor
                        {
                            Freq = common.Freq,
                            PhShift = common.PhaseShift,
                            Divider = common.Divider,
                            NumOfPart = common.DividerCurrentNum,
                            Time = timestamp,
                            Data = new List<MonitorData>()
                        };

                        if ((long)common.EnabledChannels * CHANNELSIZE > stream.Length - stream.Position) return null;
                        var headers = new List<stChannelHeader>();
                        for (int i = 0; i < common.EnabledChannels; i++)
                        {
                            var channelBuffer = new byte[CHANNELSIZE];
                            stream.Read(channelBuffer, 0, channelBuffer.Length);
                            headers.Add(channelBuffer.Deserialize<stChannelHeader>());
                        }

                        foreach (var header in headers)
                        {
                            if (header.DataBlockSize > stream.Length - stream.Position) return null;
                            var block = new byte[header.DataBlockSize];
                            stream.Read(block, 0, block.Length);
                            if (group != null && !group.Channels.Values.Any(c => c.Channel == header.Number)) continue;

                            var uhf = header.DataPack == DataPackType.UHF;
                            var monitor = new MonitorData(header.Number)
                            {
                                Parent = descriptor,
                                ScaleBase = header.K2,
                                ScaleFactor = header.K1,
                                Sens = header.Sens,
                                RatedVoltage = header.RatedVoltage,
                                MeasurementType = uhf ? MeasurementType.UHF : header.DataPack == DataPackType.HF ? MeasurementType.HFCT : MeasurementType.Millivolt,
                                IsUHF = uhf,
                                PDI = header.Power,
                                Phase = (ChannelPhase)header.ChannelPhase,
                                IsReady = true,
                                IsEnabled = true,
                                Timestamp = timestamp
                            };

                            var samples = new ushort[block.Length / 2];
                            Buffer.BlockCopy(block, 0, samples, 0, samples.Length * 2);
                            for (int i = 0; i < samples.Length; i++)
                            {
                                if (samples[i] == 0) continue;
                                monitor.Pulses.Add(new BriefPulse(monitor)
                                {
                                    Amp = samples[i],
                                    SinCount = (ushort)(i / POINTPERSINUS),
                                    Phase = Scale(i % POINTPERSINUS, 0, POINTPERSINUS - 1, 0, 360)
                                });
                            }
                            monitor.SinCount = (ushort)((samples.Length + POINTPERSINUS - 1) / POINTPERSINUS);
                            monitor.PulseCount = (ushort)monitor.Pulses.Count;
                            monitor.FilteredPulseCount = monitor.PulseCount;
                            descriptor.Data.Add(monitor);
                        }

                        return descriptor;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
