/*
 * Turns one poll of a six-channel monitoring device into a MonitorDataDescriptor.
 * GetTdmRegisterMap builds the register list and fills a first group of slow-changing registers
 * from Cache. GetTdmMonitoringDescriptor reads that list over Modbus, fills the empty Cache slots,
 * loads the per-channel scale-base shifts once and sets the fields that cover the whole frame. It
 * then calls GetMonitorData for channels 0 to 5, which scales that channel's registers and adds
 * its shift. For ready channels it also fetches raw pulse words and unpacks them with GetPulse and
 * ReadBits. The virtual hooks let derived converters add registers, decide which channels are
 * enabled or adjust each channel after it is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.IO.Core;
using JalvaRel.IO.Readers;
using Modbus.Device;

namespace JalvaRel.IO.F73
{
    internal class DefaultMonitoringDataConverter
    {
        /// <summary>
        /// Offsets added to ScaleBase, one per channel index 0 to 5. It stays null until a reply of
        /// exactly six shift registers arrives, and is then kept for the converter's lifetime.
        /// </summary>
        protected double[] _scaleBaseShift;

        /// <summary>
        /// Keyed by register address. A null value marks a register that GetTdmRegisterMap has
        /// listed but no read has filled yet; filled entries are copied into later maps before they
        /// are read.
        /// </summary>
        public Dictionary<ushort, ushort?> Cache { get; } = new Dictionary<ushort, ushort?>();

        /// <summary>
        /// Any exception from Clear is swallowed. The reader calls this before creating a new
        /// master, so cached values are dropped on each reconnect.
        /// </summary>
        public void ClearCache()
        {
            try
            {
                Cache.Clear();
            }
            catch
            {
            }
        }
        
        public virtual MonitorDataDescriptor GetTdmMonitoringDescriptor(IMonitoringDataReader reader, ModbusMaster master, byte slaveAddress, out RegisterMap map, int? specChannel, bool readDevider, out RegisterReader.State state)
        {
            // Any state other than Sucess returns null, so callers must check the result before
            // trusting map.
            map = RegisterReader.ReadHoldingConditionally(slaveAddress, this.GetTdmRegisterMap(readDevider, reader), master, OnlineValues.IsReaded, p => p > 0, out state);

            if(state != RegisterReader.State.Sucess) return null;
            
            // Copies freshly read values into cache slots that are still null. Slots that already
            // hold a value are not overwritten, so a cached register keeps its first value until
            // ClearCache. Only addresses already present in Cache take part in the join.
            foreach (var item in map.Join(Cache, a => a.Address, b => b.Key, (a, b) => new { a, b }).Where(a => a.a.Value.HasValue && !a.b.Value.HasValue).Select(a => a.a))
            {
                this.Cache[item.Address] = item.Value;
            }

            if (_scaleBaseShift == null)
            {
                // Six consecutive registers hold one signed shift per channel in hundredths. A
                // reply of any other length leaves the field null, so the read is tried again on
                // the next poll.
                var scaleReg = master.ReadHoldingRegisters(slaveAddress, OnlineValues.ScaleBaseShift, 6);
                if (scaleReg.Length == 6)
                {
                    _scaleBaseShift = new double[scaleReg.Length];
                    var shift = new short[scaleReg.Length];
                    // BlockCopy reinterprets each 16-bit word as a short. For example, raw 0xFF6A
                    // becomes -150 and then a shift of -1.50.
                    Buffer.BlockCopy(scaleReg, 0,
                        shift, 0, shift.Length * 2);
                    for (var i = 0; i < shift.Length; i++)
                    {
                        _scaleBaseShift[i] = shift[i] / 100D;
                    }
                }
            }
                
            // Rebuilding the DateTime from its parts drops ticks below one millisecond and gives
            // Kind Unspecified instead of Local. Freq is in hundredths, so 5000 gives 50.00.
            // Temperature is read as signed, so raw 65526 gives -10, with -70 as the fallback.
            var dt = DateTime.Now;
            var desc = new MonitorDataDescriptor()
            {
                Time = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond),
                Freq = map.ValueOrDefault<double>(OnlineValues.Freq, 0, v => v * 0.01),
                Temperature = map.ValueOrDefault<int>(OnlineValues.Temperature, -70, v => (short)v),
                Humidity = (int)map.ValueOrDefault(OnlineValues.Humidity, 0),
                PhShift = (double) map.ValueOrDefault(OnlineValues.PhShift, 0)
            };
            // A Divider above 10 clears both Divider and NumOfPart together.
            if (readDevider)
            {
                desc.Divider = (byte)map.ValueOrDefault(OnlineValues.Devider, 0);
                desc.NumOfPart = (byte)map.ValueOrDefault(OnlineValues.NumOfPart, 0);
                if (desc.Divider > 10)
                {
                    desc.Divider = 0;
                    desc.NumOfPart = 0;
                }
            }
            desc.Data = new List<MonitorData>();
            // Each channel gets a back-reference to the descriptor through Parent. The channel
            // index also indexes _scaleBaseShift.
            for (byte i = 0; i < 6; i++)
            {
                var m = this.GetMonitorData(reader, master, slaveAddress, i, map, specChannel);
                m.Parent = desc;
                desc.Data.Add(m);
            }
            return desc;
        }

        /// <summary>
        /// Lets derived converters append registers. It is called last in GetTdmRegisterMap, after
        /// the cache fill, so registers added here are not filled from Cache.
        /// </summary>
        protected virtual void AddAdditionalRegisters(RegisterMap map)
        {
        }

        /// <summary>
        /// Called at the end of GetMonitorData after the pulses are decoded, so an override sees
        /// the finished channel.
        /// </summary>
        protected virtual void PostProcessMonitorData(MonitorData data, uint ch, RegisterMap map, IMonitoringDataReader reader)
        {
            
        }

        /// <summary>
        /// Channel registers repeat every 45 addresses, so channel 2's enable flag is at ChEnabled
        /// + 90. Any non-zero value counts as enabled, and the fallback is disabled.
        /// </summary>
        protected virtual bool IsChannelEnabled(uint number, RegisterMap map, IMonitoringDataReader reader)
        {
            return map.ValueOrDefault<bool>((ushort)(OnlineValues.ChEnabled + 45 * number), false, v => v > 0);
        }

        protected virtual MonitorData GetMonitorData(IMonitoringDataReader reader, ModbusMaster master, byte slaveAddress, uint ch, RegisterMap map, int? specChannel)
        {
            // Channels 0 to 2 take their flags from bit 0 and channels 3 to 5 from bit 1, and they
            // share the 13 or 46 scale and voltage registers. UHF sets the units. ScaleBase is
            // signed hundredths for UHF, so raw 65036 (that is -500) gives -5.00, and whole units
            // otherwise. ScaleFactor raw 12345 gives 12.345 for UHF and 0.12345 otherwise.
            // RatedVoltage is in tenths and Sens in hundredths.
            var uhf = map.ValueOrDefault<bool>(OnlineValues.Type, false, v => (ch < 3 ? (BitOperations.GetBit(v, 0)) 
                : (BitOperations.GetBit(v, 1))));
            var md = new MonitorData(ch)
            {
                IsEnabled = this.IsChannelEnabled(ch, map, reader),
                IsReady = map.ValueOrDefault<bool>(OnlineValues.IsReaded, false, v => (ch < 3 ? (BitOperations.GetBit(v, 0))
                    : (BitOperations.GetBit(v, 1)))),
                FilteredPulseCount = map.ValueOrDefault((ushort)(OnlineValues.FilteredPulseCount + ch), (ushort)0),
                PulseCount = map.ValueOrDefault((ushort)(OnlineValues.PulseCount + ch), (ushort)0),
                PDI = this.GetPDI(ch, map),
                IsUHF = uhf,
                ScaleBase = map.ValueOrDefault<double>(ch < 3 
                    ? OnlineValues.ScaleBase13 
                    : OnlineValues.ScaleBase46, uhf ? -75 : 0, v => BitOperations.ToSiggned(v) / (uhf ? 100D : 1D) ),
                ScaleFactor = map.ValueOrDefault<double>(ch < 3 
                    ? OnlineValues.ScaleFactor13 
                    : OnlineValues.ScaleFactor46, 1D, v => (double)v /
                                             (uhf ? 1000D : 100000D) ),
                RatedVoltage =
                    map.ValueOrDefault<double>(ch < 3 ? OnlineValues.RatedVoltage13 : OnlineValues.RatedVoltage46, 110, v => (double) v * 0.1D),
                Sens = map.ValueOrDefault<double>((ushort)(OnlineValues.ChSensitivity + 45 * ch), 1, (v) => ((double)v / 100D)),
                Phase = map.ValueOrDefault<ChannelPhase>((ushort)(OnlineValues.ChPowerPhase + 45 * ch), ChannelPhase.ABC, (v) => (ChannelPhase)v),
                MeasurementType = (uhf ? MeasurementType.UHF : MeasurementType.HFCT)
            };

            // The one-time shift is added after scaling, so it is in ScaleBase's units.
            if (_scaleBaseShift != null)
            {
                md.ScaleBase += _scaleBaseShift[ch];
            }
            ushort sinMax = 0;
            // Pulses are fetched only for the requested channel, or for every channel when
            // specChannel is null, and only when that channel is enabled, ready and reports
            // pulses. The request passes the channel number counted from 1 and a length of four
            // bytes per pulse.
            if ((specChannel == null || specChannel == ch) && md.IsEnabled && md.IsReady && md.FilteredPulseCount > 0)
            {
                var data = Function73Reader.CustomCommand(slaveAddress, master, ch + 1, 0,
                    (uint)(md.FilteredPulseCount * 4), 32864);
                // Each pulse occupies four bytes of the reply.
                for (var dataIndex = 0; dataIndex < data.Length; dataIndex+=4)
                {
                    var pulse = this.GetPulse(md,  BitConverter.ToUInt32(data, dataIndex));
                    // On UHF channels, pulses whose ActualAmplitude exceeds 30 are dropped; on
                    // HFCT channels, pulses whose absolute amplitude exceeds 5 are dropped.
                    // Dropped pulses do not affect SinCount.
                    var filterUhf = md.IsUHF && pulse.ActualAmplitude > 30;
                    var filterHfct = !md.IsUHF && Math.Abs(pulse.ActualAmplitude) > 5;
                    
                    if (filterUhf || filterHfct)
                    {
                        continue;
                    }

                    // SinCount ends as one more than the largest kept pulse index, so kept indexes
                    // 0, 4 and 2 give 5. It stays unchanged when every pulse is dropped.
                    sinMax = (ushort)(pulse.SinCount + 1);
                    if (md.SinCount < sinMax)
                    {
                        md.SinCount = sinMax;
                    }
                    md.Pulses.Add(pulse);
                }
            }

            PostProcessMonitorData(md, ch, map, reader);
            
            return md;
        }

        /// <summary>
        /// PDI is a 32-bit value split over two consecutive registers per channel, low word first,
        /// in tenths. On a little-endian host, low 0x0010 and high 0x0001 give 65552, which is
        /// returned as 6555.2. A missing or unread half returns 0.
        /// </summary>
        protected virtual double GetPDI(uint ch, RegisterMap map)
        {
            var pdiAddr = (ushort) (OnlineValues.PDI + ch * 2);
            var low = map.GetByAddress(pdiAddr);
            var high = map.GetByAddress((ushort) (pdiAddr + 1));
            if (low == null || high == null) 
                return 0;
            if (low.Value.HasValue && high.Value.HasValue)
            {
                var pdibytes = new byte[4];
                Buffer.BlockCopy(new[] {low.Value.Value, high.Value.Value},
                    0, pdibytes, 0, 4);
                return BitConverter.ToUInt32(pdibytes, 0) / 10D;
            }

            return 0;
        }

        /// <summary>
        /// Pulse word layout: bits 0-9 amplitude, bit 10 sign and bits 16-27 phase in tenths. A
        /// 9-bit index is split across bits 11-15 (low five), 29-31 (next three) and 28 (top bit).
        /// For sinHigh 3, sinMiddle 2 and sinLow 1, SinCount is 3 | 64 | 256 = 323.
        /// </summary>
        protected virtual BriefPulse GetPulse(MonitorData owner, uint data)
        {
            var sinHigh = ReadBits(data, 11, 5);
            var sinMiddle = ReadBits(data, 29, 3);
            var sinLow = ReadBits(data, 28, 1);
            return new BriefPulse(owner)
            {
                Amp = (float)ReadBits(data, 0, 10),
                IsNegative = ReadBits(data, 10, 1) != 0,
                Phase = (float)ReadBits(data, 16, 12) / 10f,
                SinCount = (ushort)(sinHigh | (sinMiddle << 5) | (sinLow << 8))
            };
        }

        protected virtual RegisterMap GetTdmRegisterMap(bool readDevider, IMonitoringDataReader reader)
        {
            var map = new RegisterMap()
            {
                new Register(OnlineValues.RatedVoltage13), //RateVbank1
                new Register(OnlineValues.RatedVoltage46), //RateVbank2
                new Register(OnlineValues.PhShift)
            };

            for (byte i = 0; i < 6; i++)
            {
                // Channel i's three registers start at 160 + 45 * i, so 160-162 for channel 0 and
                // 385-387 for channel 5.
                var baseReg = 160 + 45 * i;
                for (byte x = 0; x < 3; x++)
                {
                    map.Add(new Register((ushort)(baseReg + x)));
                }
            }
            foreach (var reg in map)
            {
                ushort? chacheValue;
                // Only the first group is in the map at this point, so only these addresses are
                // filled from Cache or registered in it as null.
                if (this.Cache.TryGetValue(reg.Address, out chacheValue))
                {
                    reg.Value = chacheValue;
                }
                else
                {
                    this.Cache.Add(reg.Address, null);
                }
            }

            // Addresses 3920 to 3949 are added after the cache step, so they are read fresh on
            // every poll.
            for (ushort i = 3920; i < 3950; i++)
            {
                map.Add(new Register(i));
            }
            map.Add(new Register(OnlineValues.Temperature));
            map.Add(new Register(OnlineValues.Humidity));
            map.Add(new Register(OnlineValues.Freq));
            if (readDevider)
            {
                map.Add(new Register(OnlineValues.Devider));
                map.Add(new Register(OnlineValues.NumOfPart));
            }

            AddAdditionalRegisters(map);
            return map;
        }

        /// <summary>
        /// Shifts the wanted field down and masks it to dataLength bits. For example, offset 16 and
        /// length 12 use the mask 0xFFF and return bits 16-27.
        /// </summary>
        protected uint ReadBits(uint sourceBits, int dataOffset, int dataLength)
        {
            var mask = TwoPowX.TwoPow(dataLength) - 1;
            return (sourceBits >> dataOffset) & mask;
        }
    }
}
