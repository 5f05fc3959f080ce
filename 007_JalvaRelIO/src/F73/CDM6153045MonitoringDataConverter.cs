/*
 * Turns one Modbus poll of a six-channel monitoring device into a MonitorDataDescriptor holding
 * per-channel MonitorData, decoded pulses and optional TDR traces. GetTdmMonitoringDescriptor
 * drives the cycle. It loads the device setup once, then reads the register map built by
 * GetTdmRegisterMap and fills the shared fields. It then calls GetMonitorData for each channel,
 * which fetches pulses, the frequency table and filter, and ends in PostProcessMonitorData. Last,
 * it checks TDR support and writes or reads TDR data. State carried across polls is Cache, Setup,
 * _scaleBaseShift and _tdrSupportedChecked, plus the reader's FrequencyTable, FrequencyFilter and
 * TdrControl. Most stages recheck reader.IsDisposed and return null once it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JalvaRel.Data;
using JalvaRel.Data.CDMv2;
using JalvaRel.Data.TDM;
using JalvaRel.IO.Core;
using JalvaRel.IO.Readers;

using Modbus.Device;
using Modbus.Message;
using System.Text;

namespace JalvaRel.IO.F73 {
    /// <summary>
    /// Stateful converter: one instance keeps the cached registers, setup and version check between
    /// polls, so reusing it for another device would carry over stale values.
    /// </summary>
    class CDM6153045MonitoringDataConverter : DefaultMonitoringDataConverter {
        /// <summary>
        /// When false, GetMonitorData skips both the frequency table download and the filter
        /// read/write.
        /// </summary>
        public bool FrequencyTableAvailable { get; set; } = true;
        /// <summary>
        /// Set only after the version reply parses; if parsing throws, the query is repeated on the
        /// next poll.
        /// </summary>
        private bool _tdrSupportedChecked;

        /// <summary>
        /// Builds the register list for one poll in two parts. The first part is registers that are
        /// read once and then served from Cache. The second part is registers added after the cache
        /// step, which are never pre-filled.
        /// </summary>
        protected override RegisterMap GetTdmRegisterMap(bool readDevider, IMonitoringDataReader reader) {
            RegisterMap map = new RegisterMap {
                new Register(OnlineValuesCDM.RatedVoltage13),
                new Register(OnlineValuesCDM.PhShift)
            };

            // Per channel: three registers at 0x00AA + 30*ch (channel 2 gives 0x00E6..0x00E8),
            // plus the sensitivity register of the mapped channel.
            for (byte ch = 0; ch < 6; ch++) {
                ushort baseAddr = (ushort)(0x00AA + 30 * ch);
                for (byte i = 0; i < 3; i++) {
                    map.Add(new Register((ushort)(baseAddr + i)));
                }

                // MapChannel falls back to 0, so several unmapped channels can all request the
                // channel-0 sensitivity address.
                map.Add(new Register((ushort)(OnlineValuesCDM.ChSensitivity + 30 * MapChannel(ch, reader))));
            }

            // Only the registers added so far take part: a known address gets its cached value, a
            // new one is registered with null. After a successful read, GetTdmMonitoringDescriptor
            // replaces those nulls with the read values.
            foreach (var reg in map) {
                ushort? val;
                // TryGetValue also succeeds for an address already registered with null, so a
                // duplicate address from the loop above never reaches Cache.Add twice.
                if (Cache.TryGetValue(reg.Address, out val)) {
                    reg.Value = val;
                } else {
                    Cache.Add(reg.Address, null);
                }
            }

            // 0x26C0..0x26DD, 30 registers, always read fresh.
            for (ushort i = 0x26C0; i < 0x26DE; i++) {
                map.Add(new Register(i));
            }

            map.Add(new Register(OnlineValuesCDM.Temperature));
            map.Add(new Register(OnlineValuesCDM.Humidity));
            map.Add(new Register(OnlineValuesCDM.Freq));
            if (readDevider) {
                map.Add(new Register(OnlineValuesCDM.Devider));
                map.Add(new Register(OnlineValuesCDM.NumOfPart));
            }

            // 12 registers, two per channel: PostProcessMonitorData reads the positive trigger
            // level at 0x7530 + 2*ch and the negative one at 0x7531 + 2*ch.
            for (ushort i = 0x7530; i < 0x753C; i++) {
                map.Add(new Register(i));
            }

            return map;
        }

        /// <summary>
        /// With group settings present, a channel counts as enabled only if the selected group
        /// exists and lists that channel number. Any other reader falls back to the base rule.
        /// </summary>
        protected override bool IsChannelEnabled(uint number, RegisterMap map, IMonitoringDataReader reader) {
            var groupReader = reader as IMonitoringDataReaderGroup;
            if (groupReader != null && groupReader.CurrentGroupSettings != null) {
                DataReaderGroup group;
                if (groupReader.CurrentGroupSettings.Groups.TryGetValue((ushort)groupReader.CurrentGroupSettings.SelectedGroupId, out group)) {
                    DataReaderChannel channel;
                    return group.Channels.TryGetValue(number, out channel);
                }

                return false;
            }

            return base.IsChannelEnabled(number, map, reader);
        }

        /// <summary>
        /// Returns the channel number configured for logical channel ch in the selected group, or 0
        /// when there is no group reader, no settings, no group or no entry. Register addresses
        /// built from it then point at channel 0.
        /// </summary>
        protected uint MapChannel(uint ch, IMonitoringDataReader reader) {
            var groupReader = reader as IMonitoringDataReaderGroup;
            DataReaderGroup group;
            DataReaderChannel channel;
            if (groupReader != null && groupReader.CurrentGroupSettings != null
                && groupReader.CurrentGroupSettings.Groups.TryGetValue((ushort)groupReader.CurrentGroupSettings.SelectedGroupId, out group)
                && group.Channels.TryGetValue(ch, out channel)) {
                return channel.Channel;
            }

            return 0;
        }

        /// <summary>
        /// Trigger levels come from the 0x7530 block. A stored negative level of 100 becomes
        /// TriggerLevelN = -100, because the value is negated before the short cast.
        /// </summary>
        protected override void PostProcessMonitorData(MonitorData data, uint ch, RegisterMap map, IMonitoringDataReader reader) {
            data.TriggerLevelP = (short)map.ValueOrDefault((ushort)(0x7530 + ch * 2), (ushort)0);
            data.TriggerLevelN = (short)-map.ValueOrDefault((ushort)(0x7531 + ch * 2), (ushort)0);

            var groupReader = reader as IMonitoringDataReaderGroup;
            DataReaderGroup group;
            // Without a group reader or a matching group, the fields set by GetMonitorData stay
            // untouched.
            if (groupReader != null && groupReader.CurrentGroupSettings != null
                && groupReader.CurrentGroupSettings.Groups.TryGetValue((ushort)groupReader.CurrentGroupSettings.SelectedGroupId, out group)) {
                DataReaderChannel channel;
                if (group.Channels.TryGetValue(ch, out channel)) {
                    data.Channel = channel.Channel;
                    data.IsEnabled = true;
                    TryResolveChannelPhase(data, channel);
                    return;
                }

                // The group exists but does not list this channel, so the channel is forced off
                // and not ready, overriding GetMonitorData's values.
                data.IsEnabled = false;
                data.IsReady = false;
            }
        }

        /// <summary>
        /// Looks up the phase in the cached setup by the configured channel number. Any exception,
        /// such as an index outside ChannelSetup, leaves data.Phase as it was (NotDefined from
        /// GetMonitorData).
        /// </summary>
        private void TryResolveChannelPhase(MonitorData data, DataReaderChannel channel) {
            try {
                if (Setup.HasValue) {
                    data.Phase = (ChannelPhase)Setup.Value.PDSetupInfo.ChannelSetup[channel.Channel].CHPhase;
                }
            } catch {
            }
        }

        /// <summary>
        /// Polls the device once and returns the descriptor, or null when the reader is the wrong
        /// type, disposed, or the map read did not succeed. On the wrong-type path state is Faulted
        /// and map is null.
        /// </summary>
        public override MonitorDataDescriptor GetTdmMonitoringDescriptor(IMonitoringDataReader readerInterface, ModbusMaster master, byte slaveAddress, out RegisterMap map, int? specChannel, bool readDevider, out RegisterReader.State state) {
            var reader = readerInterface as Cdm6153045OnlineReader;
            if (reader == null) {
                state = RegisterReader.State.Faulted;
                map = null;
                return null;
            }

           // The setup is loaded lazily. Four registers at 0x7D00 must come back with a first
           // value of 1; otherwise Setup stays null and the probe repeats on the next poll.
           if (Setup == null) {
                ushort[] test = master.ReadHoldingRegisters(slaveAddress, 0x7D00, 0x0004);
                if (test.Length == 4) {
                    if (test[0] == 1) {
                        var setup = Function73Reader.ReadComplexConfig(slaveAddress, master, new(1, 0, 0, 0, Array.Empty<byte>()), test).Deserialize<stSetup>();
                        Setup = setup;
                        // CableInfo is rebuilt from scratch so that it holds exactly the channels
                        // whose On flag is non-zero. Vop is Ku divided by 1000, so Ku 1650 gives
                        // 1.65.
                        reader.TdrControl.CableInfo.Clear();
                        for (uint i = 0; i < setup.PDSetupInfo.ChannelSetup.Length; ++i) {
                            if (setup.PDSetupInfo.ChannelSetup[i].On != 0) {
                                reader.TdrControl.CableInfo.Add(new TdrCableInfo {
                                    Channel = i,
                                    Vop = setup.PDSetupInfo.ChannelSetup[i].CableParameters.Ku / 1000D,
                                    Length = setup.PDSetupInfo.ChannelSetup[i].CableParameters.CableLenth
                                });
                            }
                        }
                    }
                }
            }

            // The read is made conditional on the IsReaded register with a v > 0 test; the out
            // state tells the caller why a null descriptor came back.
            map = RegisterReader.ReadHoldingConditionally(slaveAddress, GetTdmRegisterMap(readDevider, reader), master, OnlineValuesCDM.IsReaded, v => v > 0, out state);
            if (reader.IsDisposed) {
                return null;
            }

            if (state != RegisterReader.State.Sucess) {
                return null;
            }
            
            // Copies freshly read values into cache entries that are still null. Entries that
            // already hold a value keep it, so cached registers are taken from the first
            // successful read.
            foreach (var reg in map
                .Join(Cache, a => a.Address, b => b.Key, (a, b) => new { a, b })
                .Where(a => a.a.Value != null && a.b.Value == null)
                .Select(a => a.a)) {
                Cache[reg.Address] = reg.Value;
            }


            // _scaleBaseShift is loaded once: six raw registers are reinterpreted as signed 16-bit
            // values and divided by 100, so 0xFF9C gives -100 and then -1.0. A short reply leaves
            // it null and the read is retried next poll.
            if (_scaleBaseShift == null) {
                ushort[] ss = master.ReadHoldingRegisters(slaveAddress, OnlineValuesCDM.ScaleBaseShift, 0x0006);
                if (ss.Length == 6) {
                    _scaleBaseShift = new double[ss.Length];
                    short[] sst = new short[ss.Length];
                    Buffer.BlockCopy(ss, 0, sst, 0, sst.Length * 2);
                    for (int i = 0; i < sst.Length; i++) {
                        _scaleBaseShift[i] = (double)sst[i] / 100;
                    }
                }
            }
            
            // Заполнение общих полей описателя
            var timeNow = DateTime.Now;
            // Rebuilding the time from its parts drops sub-millisecond ticks and gives
            // DateTimeKind.Unspecified. Freq is the raw value times 0.01 (5000 gives 50.0).
            // Temperature is read as signed, so 0xFFF6 gives -10, and it defaults to -70 when
            // missing.
            MonitorDataDescriptor descriptor = new() {
                Time = new DateTime(timeNow.Year, timeNow.Month, timeNow.Day, timeNow.Hour, timeNow.Minute, timeNow.Second, timeNow.Millisecond),
                Freq = map.ValueOrDefault(OnlineValuesCDM.Freq, 0D, v => v * 0.01),
                Temperature = map.ValueOrDefault(OnlineValuesCDM.Temperature, (int)-70, v => (short)v),
                Humidity = (int)map.ValueOrDefault(OnlineValuesCDM.Humidity, (ushort)0),
                PhShift = map.ValueOrDefault(OnlineValuesCDM.PhShift, (ushort)0)
            };

            if (readDevider) {
                // Both values are truncated to a byte before the range check below.
                descriptor.Divider = (byte)map.ValueOrDefault(OnlineValuesCDM.Devider, (ushort)0);
                descriptor.NumOfPart = (byte)map.ValueOrDefault(OnlineValuesCDM.NumOfPart, (ushort)0);
                // A divider above 10 is treated as invalid and clears both fields.
                if (descriptor.Divider > 10) {
                    descriptor.Divider = 0;
                    descriptor.NumOfPart = 0;
                }
            }

            descriptor.Data = new List<MonitorData>();

            // Channels are numbered 0..5 here; GetMonitorData reads pulses only for specChannel
            // when one is given.
            for (byte ch = 0; ch < 6; ch++) {
                // Заполнение данных по каналам

                var mdata = GetMonitorData(reader, master, slaveAddress, ch, map, specChannel);
                if (reader.IsDisposed) {
                    return null;
                }

                mdata.Parent = descriptor;
                descriptor.Data.Add(mdata);
            }

            // The version reply has "VER" removed and the trailing ';' trimmed, is split on
            // spaces, and its second token is parsed with the en culture, so '.' is the decimal
            // separator. A version of 2 or higher enables TDR reading.
            if (!_tdrSupportedChecked) {
                // Проверка, поддерживается ли TDR
                UserStrFunctionData versionResult = master.UserStrFunctionCode(slaveAddress, Encoding.ASCII.GetBytes("VER ?;"));
                var version = Convert.ToDouble(Encoding.ASCII.GetString(versionResult.CustomDataArray)
                                                          .Replace("VER", string.Empty)
                                                          .TrimEnd(';').Trim().Split(' ')[1],
                                                          _en);
                reader.TdrControl.ReadTdrSupported = version >= 2;
                _tdrSupportedChecked = true;
            }

            if (reader.IsDisposed) {
                return null;
            }

            // TDR handling applies only to the enabled channel whose configured number equals the
            // reader's selected channel.
            if (reader.TdrControl.ReadTdrSupported && reader.SelectedChannel >= 0) {
                // Текущий измерительный канал
                var channelData = descriptor.Data.FirstOrDefault(i => i.IsEnabled && i.Channel == reader.SelectedChannel);
                if (channelData != null) {
                    // Управление рфлектограммами
                    if (reader.TdrControl.HasChanges) {
                        try {
                            TDROnlineConfig cfg = TDROnlineConfig.Create();
                            if (reader.TdrControl.ReadTdr) {
                                cfg.Channel = (ushort)(channelData.InitialChannel + 1);
                                cfg.AmpFromW1 = reader.TdrControl.Areas[0].UMinMV;
                                cfg.AmpToW1 = reader.TdrControl.Areas[0].UMaxMV;
                                cfg.PhaseFromW1 = (ushort)(channelData.RollbackPhase(reader.TdrControl.Areas[0].MinPhase) * 10);
                                cfg.PhaseToW1 = (ushort)(channelData.RollbackPhase(reader.TdrControl.Areas[0].MaxPhase) * 10);
                                cfg.EnabledW1 = 1;
                                cfg.AmpFromW2 = reader.TdrControl.Areas[1].UMinMV;
                                cfg.AmpToW2 = reader.TdrControl.Areas[1].UMaxMV;
                                cfg.PhaseFromW2 = (ushort)(channelData.RollbackPhase(reader.TdrControl.Areas[1].MinPhase) * 10);
                                cfg.PhaseToW2 = (ushort)(channelData.RollbackPhase(reader.TdrControl.Areas[1].MaxPhase) * 10);
                                cfg.EnabledW2 = 1;
                                cfg.RealSize = reader.TdrControl.ForceSize;
                                cfg.Verify();
                            } else {
                                // With ReadTdr off, the same block is written with channel 0.
                                cfg.Channel = 0;
                            }

                            master.WriteMultipleRegisters(slaveAddress, 0x2757, cfg.ToUshortArray());
                        } finally {
                            // Cleared even when building or writing throws, so the same settings
                            // are not resent until TdrControl is changed again.
                            reader.TdrControl.HasChanges = false;
                        }
                    }

                    // Отрисовка рфлектограмм
                    if (reader.TdrControl.ReadTdr) {
                        // TdrReady holds bits 2 and 3 of the IsReaded register. Each set bit i
                        // selects TDR slot i+1 and produces one OnlineTDR with Id i.
                        if (channelData.TdrReady.Any(i => i)) {
                            descriptor.Tdr = new OnlineTDRCollection {
                                Dt = 25
                            };

                            for (byte i = 0; i < channelData.TdrReady.Length; i++) {
                                if (reader.IsDisposed) {
                                    return null;
                                }

                                if (channelData.TdrReady[i]) {
                                    // Two reads per slot with command 0x8082. The first fetches
                                    // the fixed-size stSingleTDRData header. The second fetches
                                    // RealTDRSize 16-bit samples located after that header. The
                                    // callback stops the transfer once the reader is disposed.
                                    byte[] tdrSizeSerialized = Function73Reader.CustomCommand(slaveAddress, master, (uint)(i + 1), 0, (uint)JalvaRel.Data.TDMM4PDv3.stSingleTDRData.Size, 0x8082, () => !reader.IsDisposed);
                                    if (reader.IsDisposed) {
                                        return null;
                                    }

                                    var tdrSize = tdrSizeSerialized.Deserialize<JalvaRel.Data.TDMM4PDv3.stSingleTDRData>();
                                    byte[] serializedTdr = Function73Reader.CustomCommandOffset(slaveAddress, master, (uint)(i + 1), (uint)tdrSizeSerialized.Length, tdrSize.RealTDRSize * 2, 0x8082, () => !reader.IsDisposed);
                                    if (reader.IsDisposed) {
                                        return null;
                                    }

                                    short[] tdrSamples = new short[serializedTdr.Length / 2];
                                    Buffer.BlockCopy(serializedTdr, 0, tdrSamples, 0, tdrSamples.Length * 2);

                                    OnlineTDR tdr = new(descriptor.Tdr) {
                                        Id = i
                                    };
                                    tdr.TDR = new double[tdrSamples.Length];
                                    for (int j = 0; j < tdrSamples.Length; j++) {
                                        // Raw signed samples are multiplied by the channel's
                                        // ScaleFactor, so a sample of 400 with factor 0.25 gives
                                        // 100.
                                        tdr.TDR[j] = tdrSamples[j] * channelData.ScaleFactor;
                                    }
                                    descriptor.Tdr.Items.Add(tdr);
                                }
                            }
                        }
                    }
                }
            }
            return descriptor;
        }

        /// <summary>
        /// Builds one channel's MonitorData from the register map. Channels 0..2 take their type,
        /// ready flag, scale and voltage from the "13" registers and bit 0. Channels 3..5 take them
        /// from the "46" registers and bit 1.
        /// </summary>
        protected override MonitorData GetMonitorData(IMonitoringDataReader readerInterface, ModbusMaster master, byte slaveAddress, uint ch, RegisterMap map, int? specChannel) {
            var reader = readerInterface as Cdm6153045OnlineReader;
            if (reader == null) {
                return null;
            }

            if (reader.IsDisposed) {
                return null;
            }

            bool uhf = map.ValueOrDefault(OnlineValuesCDM.Type, false, v => ch < 3 ? v.GetBit(0) : v.GetBit(1));
            var data = new MonitorData(ch) {
                IsEnabled = IsChannelEnabled(ch, map, reader),
                IsReady = map.ValueOrDefault(OnlineValuesCDM.IsReaded, false, v => ch < 3 ? v.GetBit(0) : v.GetBit(1)),
                FilteredPulseCount = map.ValueOrDefault((ushort)(OnlineValuesCDM.FilteredPulseCount + ch), (ushort)0),
                PulseCount = map.ValueOrDefault((ushort)(OnlineValuesCDM.PulseCount + ch), (ushort)0),
                PDI = GetPDI(ch, map),
                IsUHF = uhf,
                ScaleBase = map.ValueOrDefault(ch < 3 ? OnlineValuesCDM.ScaleBase13 : OnlineValuesCDM.ScaleBase46, uhf ? -75D : 0D, v => v.ToSiggned() / (uhf ? 100D : 1D)),
                ScaleFactor = map.ValueOrDefault(ch < 3 ? OnlineValuesCDM.ScaleFactor13 : OnlineValuesCDM.ScaleFactor46, 1D, v => v / (uhf ? 1000D : 100000D)),
                RatedVoltage = map.ValueOrDefault(ch < 3 ? OnlineValuesCDM.RatedVoltage13 : OnlineValuesCDM.RatedVoltage46, 110, v => v * 0.1),
                Sens = map.ValueOrDefault((ushort)(OnlineValuesCDM.ChSensitivity + 30 * MapChannel(ch, reader)), 1D, v => v / 100D),
                Phase = ChannelPhase.NotDefined,
                TdrReady = new bool[] {
                    map.ValueOrDefault(OnlineValuesCDM.IsReaded, false, v => v.GetBit(2)),
                    map.ValueOrDefault(OnlineValuesCDM.IsReaded, false, v => v.GetBit(3))
                },
                MeasurementType = MeasurementType.None
            };

            // The per-channel shift read once in GetTdmMonitoringDescriptor is added after the
            // base value is decoded.
            if (_scaleBaseShift != null) {
                data.ScaleBase += _scaleBaseShift[ch];
            }

            ushort fcount = 0;
            // Pulses are fetched with command 0x8060 only for a requested, enabled, ready channel
            // with at least one filtered pulse. The reply holds four bytes per pulse, each decoded
            // by GetPulse.
            if ((specChannel == null || specChannel.Value == ch) && data.IsEnabled && data.IsReady && data.FilteredPulseCount > 0) {
                // Считываем данные по импульсам, если выбран текущий канал
                if (reader.IsDisposed) {
                    return null;
                }

                byte[] sdata = Function73Reader.CustomCommand(slaveAddress, master, ch + 1, 0, (uint)(data.FilteredPulseCount * 4), 0x8060, null);
                for (int i = 0; i < sdata.Length; i += 4) {
                    // i - индекс с шагом 4
                    var pulse = GetPulse(data, BitConverter.ToUInt32(sdata, i));
                    // UHF pulses with a positive actual amplitude are dropped, and non-UHF pulses
                    // beyond ±6 are dropped. Dropped pulses add nothing to Pulses and do not
                    // affect SinCount.
                    if (data.IsUHF && pulse.ActualAmplitude > 0) {
                        continue;
                    }

                    if (!data.IsUHF && Math.Abs(pulse.ActualAmplitude) > 6) {
                        continue;
                    }

                    // SinCount ends up as one more than the highest SinCount among kept pulses:
                    // pulses at 0 and 4 give 5.
                    fcount = (ushort)(pulse.SinCount + 1);
                    if (data.SinCount < fcount) {
                        data.SinCount = fcount;
                    }
                    data.Pulses.Add(pulse);
                }
            }

            if (reader.IsDisposed) {
                return null;
            }

            // This block runs inside every channel's call, but the 4.9-second age test means the
            // table is downloaded at most once per interval. The first download happens when no
            // table exists yet.
            if (reader.SelectedChannel >= 0 && FrequencyTableAvailable) {
                // Таблица частот и фильтр
                bool control = true;
                if (reader.FrequencyTable != null) {
                    var dt = DateTime.Now - reader.FrequencyTable.Time;
                    control = dt.TotalSeconds > 4.9;
                }

                if (control) {
                    // Command 0x8081 returns 65536 bytes, which fill a 256 x 128 grid of 16-bit
                    // cells (256*128*2 = 65536). A null reply makes the whole channel result null.
                    byte[] serData = Function73Reader.CustomCommand(slaveAddress, master, (uint)(reader.SelectedChannel + 1), 0, 65536, 0x8081, () => !reader.IsDisposed);
                    if (reader.IsDisposed) {
                        return null;
                    }

                    if (serData == null) {
                        return null;
                    }

                    ushort[,] table = new ushort[256, 128];
                    Buffer.BlockCopy(serData, 0, table, 0, 65536);
                    reader.FrequencyTable = new FrequencyTable {
                        Max = 20,
                        Min = 0.1,
                        Table = table,
                        Channel = reader.SelectedChannel
                    };
                }

                // The first poll reads the filter from the device. Later polls write it back only
                // when it has been changed.
                if (reader.FrequencyFilter == null) {
                    reader.FrequencyFilter = GetFilter(master, slaveAddress, reader.SelectedChannel, reader.FrequencyTable);
                } else {
                    if (reader.FrequencyFilter.HasChanges) {
                        SetFilter(master, slaveAddress, reader.SelectedChannel, reader.FrequencyFilter, reader.FrequencyTable);
                    }
                }
            }

            if (reader.IsDisposed) {
                return null;
            }

            // Прочитывание уровней срабатывания и дополнительной информации
            PostProcessMonitorData(data, ch, map, reader);

            return data;
        }

        /// <summary>
        /// Maps the filter bounds from the table's [Min, Max] onto 0..0xFFFF. With Min 0.1 and Max
        /// 20, 0.1 gives 0, 20 gives 65535, and 10.05 gives 32767.5, which rounds to 32768. The
        /// three values go to the 10-register block of channel % 6.
        /// </summary>
        private void SetFilter(ModbusMaster master, byte slaveAddress, int channel, FrequencyFilter filter, FrequencyTable table) {
            try {
                if (table == null) {
                    return;
                }

                ushort[] ser = new ushort[3];
                ser[0] = (ushort)(filter.IsEnabled ? 1 : 0);
                ser[1] = (ushort)Math.Round(Scale(filter.Lower, table.Min, table.Max, 0, 0xFFFF));
                ser[2] = (ushort)Math.Round(Scale(filter.Upper, table.Min, table.Max, 0, 0xFFFF));
                master.WriteMultipleRegisters(slaveAddress, (ushort)(0x271F + channel % 6 * 10), ser);
                if (filter.Save) {
                    // On a little-endian host, BitConverter puts channel+1 in the low byte and
                    // 0xFF in the high byte, so channel 2 writes 0xFF03.
                    byte[] confirmBytes = new byte[2] { (byte)(channel + 1), 0xFF };
                    master.WriteSingleRegister(slaveAddress, 0x2756, BitConverter.ToUInt16(confirmBytes, 0));
                }
            } finally {
                // Flags are cleared even when the table is missing or a write throws, so a failed
                // change is not retried automatically.
                filter.Save = false;
                filter.HasChanges = false;
            }
        }

        /// <summary>
        /// Reads the enable flag and the two 16-bit bounds from the channel's block and scales them
        /// back into the table's frequency range. Without a table it returns a default filter.
        /// </summary>
        private FrequencyFilter GetFilter(ModbusMaster master, byte slaveAddress, int channel, FrequencyTable table) {
            if (table == null) {
                return new FrequencyFilter();
            }

            ushort[] filterCfg = master.ReadHoldingRegisters(slaveAddress, (ushort)(0x271F + channel * 10), 3); // on, from, to
            return new FrequencyFilter {
                IsEnabled = filterCfg[0] > 0,
                Lower = Scale(filterCfg[1], 0, 0xFFFF, table.Min, table.Max),
                Upper = Scale(filterCfg[2], 0, 0xFFFF, table.Min, table.Max),
                HasChanges = false
            };
        }

        /// <summary>
        /// Linear map from [min, max] to [minScale, maxScale], clamped to that range. When min
        /// equals max, the division yields NaN or infinity, and the result falls back to minScale.
        /// </summary>
        private static double Scale(double value, double min, double max, double minScale, double maxScale) {
            var scale = minScale + ((value - min) / (max - min) * (maxScale - minScale));
            if (double.IsNaN(scale) || double.IsInfinity(scale)) {
                return minScale;
            }

            return scale < minScale ? minScale : scale > maxScale ? maxScale : scale;
        }

        /// <summary>
        /// PDI is a 32-bit value split over two consecutive registers per channel, starting at PDI
        /// + 2*ch. It is read in tenths, and a missing or unread register gives 0.
        /// </summary>
        protected override double GetPDI(uint ch, RegisterMap map) {
            ushort baseAddr = (ushort)(OnlineValuesCDM.PDI + ch * 2);
            var reg1 = map.GetByAddress(baseAddr);
            var reg2 = map.GetByAddress((ushort)(baseAddr + 1));
            if (reg1 == null || reg2 == null) {
                return 0;
            }

            if (reg1.Value != null && reg2.Value != null) {
                byte[] buf = new byte[4];
                // Copying the two words into bytes makes the first register the low half on a
                // little-endian host. Registers 0x0001 and 0x0001 give 65537, which becomes
                // 6553.7.
                Buffer.BlockCopy(new ushort[2] { reg1.Value.Value, reg2.Value.Value }, 0, buf, 0, 4);
                return BitConverter.ToUInt32(buf, 0) / 10.0;
            }
            return 0;
        }

        /// <summary>
        /// Splits a 32-bit pulse word into fields by bit offset and width. Amplitude is bits 0..10
        /// (0..2047). The sign flag is bit 11. Phase is bits 16..26 divided by 5, so 900 gives
        /// 180.0. SinCount is 9 bits: bits 12..15 are the low part and bits 27..31 the high part,
        /// so 3 and 2 give 3 | 32 = 35.
        /// </summary>
        protected override BriefPulse GetPulse(MonitorData owner, uint data) {
            var sin1 = ReadBits(data, 12, 4);
            var sin2 = ReadBits(data, 27, 5);
            return new BriefPulse(owner) {
                Amp = ReadBits(data, 0, 11),
                IsNegative = ReadBits(data, 11, 1) != 0,
                Phase = ReadBits(data, 16, 11) / 5.0f,
                SinCount = (ushort)(sin1 | (sin2 << 4))
            };
        }

        /// <summary>
        /// Same decoding as GetPulse, but the magnitude is shifted by offset: added when the sign
        /// bit is set and subtracted otherwise. Amplitude 100 with offset 5 gives 105 for negative
        /// pulses and 95 for positive ones.
        /// </summary>
        protected BriefPulse GetPulseCdm(MonitorData owner, uint data, float offset) {
            var sin1 = ReadBits(data, 12, 4);
            var sin2 = ReadBits(data, 27, 5);
            float amp = ReadBits(data, 0, 11);
            var sign = ReadBits(data, 11, 1) != 0;
            if (sign) {
                amp += offset;
            } else {
                amp -= offset;
            }
            return new BriefPulseCdm(owner) {
                Amp = amp,
                IsNegative = sign,
                Phase = ReadBits(data, 16, 11) / 5.0f,
                SinCount = (ushort)(sin1 | (sin2 << 4))
            };
        }

        /// <summary>
        /// Used to parse the version reply with '.' as the decimal separator regardless of the
        /// machine's culture.
        /// </summary>
        private System.Globalization.CultureInfo _en = new System.Globalization.CultureInfo("en");

        /// <summary>
        /// Null until the first successful setup read; once set it is never reloaded by this class.
        /// </summary>
        internal stSetup? Setup { get; set; } = null;
    }

    class BriefPulseCdm : BriefPulse {
        public BriefPulseCdm(MonitorData owner) : base(owner) {
        }

        /// <summary>
        /// Scales the magnitude, adds the base, divides by 1000 and restores the sign. A value of
        /// -200 with factor 0.5 and base 20 gives (100 + 20) / 1000 = 0.12, returned as -0.12.
        /// </summary>
        protected override double GetAmpl(double value, double scaleBase, double factor) {
            var isNegative = value < 0;
            return (System.Math.Abs(value) * factor + scaleBase) / 1000 * (isNegative ? -1 : 1);
        }
    }
}
