/*
 * Provides two device-specific monitoring readers. TDM3FMonitoringDataReader only switches on
 * divider reading in the default reader. TDMOILOnlineReader fetches one binary snapshot with a
 * custom Function 73 command and parses it in this order: a common header, one header per enabled
 * channel, then each channel's sample block. Every nonzero sample becomes a pulse with an
 * amplitude, a sine count and a phase. It then adds temperature and humidity from holding
 * registers, and returns null instead of a partial descriptor when parsing fails.
 */
using System;
using System.Collections.Generic;
using JalvaRel.Data.TDM;
using Modbus.Device;
using Utils = JalvaRel.IO.Utils;
using JalvaRel.Data;
using System.IO;
using JalvaRel.Data.Online;
using Modbus.Custom;

namespace JalvaRel.IO.F73
{
    public class TDM3FMonitoringDataReader : DefaultMonitoringDataReader
    {
        protected override bool ReadDevider => true;
    }

    public class TDMOILOnlineReader : AdmOnlineReader
    {
        /// <summary>
        /// Returns null, so this reader offers no channel group settings.
        /// </summary>
        public override DataReaderGroupCollection GetGroupSettings()
        {
            return null;
        }

        protected override MonitorDataDescriptor ReadData(uint len)
        {
            try
            {
                // Holds _lock for the whole exchange, so the custom command and the register read
                // do not interleave with other code that takes the same lock.
                lock (_lock)
                {
                    if (len == 0)
                    {
                        return null;
                    }
                    MonitorDataDescriptor descriptor = new MonitorDataDescriptor();

                    var data = Function73Reader.CustomCommand(SlaveAddress, Master, 0, 0, len, 0x8061);
                    // A reply of any length other than the requested one counts as no data.
                    if (data.Length != (int)len)
                    {
                        return null;
                    }
                    byte[] _headerBuffer = new byte[HEADERSIZE];
                    using (MemoryStream stream = new MemoryStream(data))
                    {
                        // One timestamp, taken before parsing, is shared by the descriptor and
                        // every channel.
                        var timestamp = DateTime.Now;
                        stream.Read(_headerBuffer, 0, _headerBuffer.Length);
                        stCommonHeader common = _headerBuffer.Deserialize<stCommonHeader>();

                        descriptor.Freq = common.Freq;
                        descriptor.PhShift = common.PhaseShift;
                        descriptor.Divider = common.Divider;
                        descriptor.NumOfPart = common.DividerCurrentNum;
                        descriptor.Time = timestamp;

                        byte[] _channelBuffer = new byte[CHANNELSIZE];
                        List<stChannelHeader> rawChannelHeaders = new List<stChannelHeader>();
                        // Checks that all channel headers fit in the remaining bytes before
                        // reading any; for example, 4 channels need 4 × CHANNELSIZE bytes. The
                        // long cast keeps the product from overflowing.
                        if ((long)common.EnabledChannels * CHANNELSIZE > stream.Length - stream.Position)
                        {
                            return null;
                        }
                        for (int i = 0; i < common.EnabledChannels; i++)
                        {
                            _channelBuffer = new byte[CHANNELSIZE];
                            stream.Read(_channelBuffer, 0, _channelBuffer.Length);
                            var rawChannelHeader = _channelBuffer.Deserialize<stChannelHeader>();
                            rawChannelHeaders.Add(rawChannelHeader);
                        }

                        descriptor.Data = new List<MonitorData>();
                        foreach (var rawChannelHeader in rawChannelHeaders)
                        {
                            var measurement = MeasurementType.Millivolt;
                            var monitor = new MonitorData(rawChannelHeader.Number);
                            monitor.Parent = descriptor;
                            monitor.ScaleBase = rawChannelHeader.K2;
                            monitor.ScaleFactor = rawChannelHeader.K1;
                            monitor.MeasurementType = measurement;
                            monitor.IsUHF = true;
                            monitor.SinCount = (ushort)descriptor.Freq;
                            var ofValues = (ushort)0;
                            byte[] tmpBuffer;
                            {
                                monitor.PDI = rawChannelHeader.Power;
                                monitor.IsReady = true;
                                monitor.IsEnabled = true;
                                monitor.Phase = (ChannelPhase)rawChannelHeader.ChannelPhase;

                                descriptor.Data.Add(monitor);


                                // Sample blocks follow the channel headers in header order, so
                                // they are read one after another from the stream.
                                if ((long)rawChannelHeader.DataBlockSize > stream.Length - stream.Position)
                                {
                                    return null;
                                }
                                tmpBuffer = new byte[rawChannelHeader.DataBlockSize];
                                stream.Read(tmpBuffer, 0, tmpBuffer.Length);
                                // The block is reinterpreted as 16-bit amplitudes in host byte
                                // order.
                                var buffer = new ushort[tmpBuffer.Length / 2];
                                Buffer.BlockCopy(tmpBuffer, 0, buffer, 0, tmpBuffer.Length);

                                var numOfParts = 0;
                                for (int i = 0; i < buffer.Length; ++i)
                                {
                                    // Zero samples carry no pulse, so the pulse list holds only
                                    // nonzero points.
                                    if (buffer[i] != 0)
                                    {
                                        // Index i splits into a position within a sine period and
                                        // a period number. If POINTPERSINUS were 128, index 300
                                        // would be position 44 of period 2.
                                        var normIndice = i % POINTPERSINUS;
                                        numOfParts = i / POINTPERSINUS;
                                        // Passes the position range 0..POINTPERSINUS−1 and the
                                        // target range 0..360 to Scale.
                                        var phase = Scale(normIndice, 0, POINTPERSINUS - 1, 0, 360);
                                        // ofValues stays 0, so ofValues − 1 is −1 and the added
                                        // shift is i % UHF_OF + 1 − (UHF_OF − 1) / 2.0. The sum is
                                        // then reduced modulo 360, and C# % keeps the sign of a
                                        // negative sum.
                                        phase = (float)((phase + (i % UHF_OF - (ofValues - 1)) - (UHF_OF - 1) / 2.0) % 360);
                                        var briefPulse = new BriefPulse(monitor)
                                        {
                                            Amp = buffer[i],
                                            SinCount = (ushort)numOfParts,
                                            Phase = phase
                                        };
                                        monitor.Pulses.Add(briefPulse);
                                    }
                                }
                                // The filtered and total pulse counts both equal the number of
                                // nonzero samples.
                                monitor.FilteredPulseCount = (ushort)monitor.Pulses.Count;
                                monitor.PulseCount = monitor.FilteredPulseCount;
                                monitor.Timestamp = timestamp;
                            }
                        }
                    }

                    try
                    {
                        // Environmental values come from five holding registers starting at 11000;
                        // a missing or short reply returns the pulse data without them.
                        var ppfsData = Master.ReadHoldingRegisters(SlaveAddress, (ushort)11000, (ushort)5);
                        if (ppfsData == null || ppfsData.Length < 5)
                        {
                            return descriptor;
                        }
                        var val = new short[5];
                        Buffer.BlockCopy(ppfsData, 0, val, 0, val.Length + 2);
                        // Register values are read as signed, divided by 100 and truncated toward
                        // zero, so 2345 gives 23 and −150 gives −1.
                        descriptor.Temperature = (int)(val[0] / 100.0);
                        descriptor.Humidity = (int)(val[1] / 100.0);
                    }
                    catch (Exception)
                    {
                    }
                    // A failed environmental read is ignored, so the parsed pulse data is still
                    // returned.
                    return descriptor;
                }
            }
            catch (Exception)
            {
                // Any exception during the command or parsing discards the whole snapshot.
                return null;
            }
        }
    }
}
