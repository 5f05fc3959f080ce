using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.IO;
using JalvaRel.IO.Core;
using JalvaRel.IO.F73;
using Modbus.Device;
using PDUnit.Communication;
using PDUnit.DataModel;
using PDUnit.Online;
using PDUnit.ViewModels;

namespace PDUnit.DeviceControllers
{
    /// <summary>
    /// Online data of the PD unit over its Bluetooth link. Start connects and sends the start
    /// command (Frame StackCommand.Start, payload: action byte, channel byte, gain Int16, UHF band
    /// byte, sync byte); the unit answers with DataFlow frames: an OnlineDataHeader, then per
    /// channel an OnlineChannelDataHeader and ZonesPerCycle x CyclesInPacket Single amplitudes
    /// (the peak of each phase zone of each cycle, 0 = no pulse, the sign is the polarity), in the
    /// measurement's units at the sensor (the unit takes the gain out). Stop sends
    /// StackCommand.Stop.
    /// </summary>
    public class PDUnitOnlineReader : IMonitoringDataReader
    {
        /// <summary>
        /// Gain in dB sent with the start command (GainView changes it).
        /// </summary>
        public static int GainLevel { get; set; }

        private readonly IConnectionService _service;
        private volatile bool _started;

        public PDUnitOnlineReader(DeviceControllerContext context, IConnectionService service, AppSettings settings)
        {
            Context = context;
            _service = service;
            CurrentAppSettings = settings;
        }

        public DeviceControllerContext Context { get; }

        public AppSettings CurrentAppSettings { get; }

        public DeviceActionType Action { get; set; } = DeviceActionType.UHFRoot;

        /// <summary>
        /// Gain level of the start command in effect; the reader scales amplitudes back by it.
        /// </summary>
        protected int SentGain { get; private set; }

        public RuntimePlayer Player { get; set; }

        /// <summary>
        /// HF: the channel blocks received while recording, as waveforms (a sample per phase zone).
        /// </summary>
        public StoredWaveformCollection Waveforms { get; } = new StoredWaveformCollection();

        public bool CanUseSingleMode => false;

        public SingleModeStage SingleModeStage { get; private set; } = SingleModeStage.Idle;

        protected virtual int CurrentGainLevel => GainLevel;

        public void RestartSingleMode()
        {
        }

        public event MonitorDataObtainedEventHandler NewDataObtained;
        public event MonitorDataObtainedEventHandler NewTdr;
        public event JalvaRel.IO.F73.ReaderErrorEventHandler DeviceError;
        public event ReaderExceptionEventHandler Error;
        public event EventHandler Started;

        public bool AllowStream { get; set; }
        public Func<ModbusMaster, object> BatteryCallback { get; set; }
        public GetMasterCallback Callback { get; set; }
        public int SelectedChannel { get; set; }
        public int? ChanelToRead { get; set; }
        public FrequencyTable FrequencyTable { get; set; }
        public FrequencyFilter FrequencyFilter { get; set; }
        public ushort? ErrorRegister { get; set; }
        public IMonitoringDataReaderGain Gain => null;
        public TdrControl TdrControl => null;
        public bool? IsFiltered { get; set; }
        public ModbusMaster Master => null;
        public int UpsampleTdr { get; set; }
        public byte SlaveAddress { get; set; }
        public object Tag { get; set; }
        public bool IsDisposed { get; private set; }

        public PDGain GetGain() => PDGain.Undefined;

        public PDGain SetGain(PDGain gain) => PDGain.Undefined;

        public Task EnsureChannelEnabled(int channel) => Task.CompletedTask;

        public MeasurementType MeasurementType
        {
            get
            {
                switch (Action)
                {
                    case DeviceActionType.UHFRoot: return MeasurementType.UHF;
                    case DeviceActionType.HFRoot: return MeasurementType.HF;
                    case DeviceActionType.TEVRoot: return MeasurementType.dBmV;
                    case DeviceActionType.ACRoot: return MeasurementType.Millivolt;
                    default: return MeasurementType.None;
                }
            }
        }

        public bool Start()
        {
            try
            {
                if (Context?.Device == null || !Task.Run(() => _service.Connect(JalvaRel.BLE.DeviceExtensions.BluetoothAddress(Context.Device))).Result)
                    return false;
                _service.FramesReceiced += Service_FramesReceiced;
                _started = true;
                SendStart();
                Started?.Invoke(this, EventArgs.Empty);
                return true;
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new ReaderExceptionEventArgs(ex));
                return false;
            }
        }

        /// <summary>
        /// (Re)sends the start command with the current action, channel, gain, band and sync.
        /// </summary>
        public virtual void SendStart()
        {
            if (!_started) return;
            SentGain = CurrentGainLevel;
            var payload = new byte[6];
            payload[0] = (byte)Action;
            payload[1] = (byte)(CurrentAppSettings?.UserSelectedChannel ?? 0);
            BitConverter.GetBytes((short)SentGain).CopyTo(payload, 2);
            payload[4] = (byte)(CurrentAppSettings?.Uhf.Band.Value ?? 0);
            payload[5] = (byte)(CurrentAppSettings?.Sync.Value ?? SyncSource.Internal);
            Task.Run(() => _service.WriteAsync(Frame.Wrap(payload, StackCommand.Start))).Wait();
        }

        public bool Stop()
        {
            if (!_started) return true;
            _started = false;
            _service.FramesReceiced -= Service_FramesReceiced;
            try
            {
                Task.Run(() => _service.WriteAsync(Frame.GetCommand(StackCommand.Stop))).Wait();
            }
            catch
            {
            }
            return true;
        }

        private void Service_FramesReceiced(object sender, FremeReceicedEventArgs e)
        {
            foreach (var frame in e.Frames)
            {
                try
                {
                    if (frame.Command == StackCommand.DataFlow)
                        OnData(frame.Payload);
                    else if (frame.Command == StackCommand.Error)
                        DeviceError?.Invoke(this, new JalvaRel.IO.F73.ReaderErrorEventArgs(frame.Payload.Length >= 2 ? BitConverter.ToUInt16(frame.Payload, 0) : (ushort?)null));
                }
                catch (Exception ex)
                {
                    Error?.Invoke(this, new ReaderExceptionEventArgs(ex));
                }
            }
        }

        /// <summary>
        /// One channel of a DataFlow frame as read.
        /// </summary>
        protected class ChannelBlock
        {
            public OnlineChannelDataHeader Header;
            public float[] Amplitudes;
        }

        protected virtual void OnData(byte[] payload)
        {
            var header = ReadStruct<OnlineDataHeader>(payload, 0, out var offset);
            var blocks = new List<ChannelBlock>();
            for (var c = 0; c < header.ChannelCount; c++)
            {
                var block = new ChannelBlock { Header = ReadStruct<OnlineChannelDataHeader>(payload, offset, out offset) };
                block.Amplitudes = new float[header.ZonesPerCycle * header.CyclesInPacket];
                Buffer.BlockCopy(payload, offset, block.Amplitudes, 0, block.Amplitudes.Length * 4);
                offset += block.Amplitudes.Length * 4;
                blocks.Add(block);
            }
            var descriptor = CreateDescriptor(header, blocks);
            var args = new MonitorDataObtainedEventArgs(descriptor, new RegisterMap(), null, header) { PeriodPerPart = header.CyclesInPacket };
            Player?.Append(args);
            if (Player != null && Action == DeviceActionType.HFRoot)
                Waveforms.Items.AddRange(blocks.Select(b => new StoredWaveform { Channel = b.Header.Number, SampleRate = header.ZonesPerCycle * header.Frequency, Time = descriptor.Time, Samples = b.Amplitudes }));
            NewDataObtained?.Invoke(this, args);
            OnBlocks(header, blocks);
        }

        /// <summary>
        /// Hook for readers that use the raw channel blocks too.
        /// </summary>
        protected virtual void OnBlocks(OnlineDataHeader header, List<ChannelBlock> blocks)
        {
        }

        protected MonitorDataDescriptor CreateDescriptor(OnlineDataHeader header, List<ChannelBlock> blocks)
        {
            var descriptor = new MonitorDataDescriptor
            {
                Time = DateTime.Now,
                Freq = header.Frequency,
                Divider = header.FramesPerSecond,
                NumOfPart = 1,
            };
            foreach (var block in blocks)
            {
                var data = new MonitorData(block.Header.Number)
                {
                    Parent = descriptor,
                    Timestamp = descriptor.Time,
                    MeasurementType = MeasurementType,
                    IsUHF = MeasurementType == MeasurementType.UHF,
                    IsEnabled = true,
                    IsReady = true,
                };
                for (var cycle = 0; cycle < header.CyclesInPacket; cycle++)
                    for (var zone = 0; zone < header.ZonesPerCycle; zone++)
                    {
                        var a = block.Amplitudes[cycle * header.ZonesPerCycle + zone];
                        if (a == 0) continue;
                        data.Pulses.Add(new BriefPulse(data)
                        {
                            Amp = Math.Abs(a),
                            IsNegative = a < 0,
                            Phase = zone * 360f / header.ZonesPerCycle,
                            SinCount = (ushort)cycle,
                        });
                    }
                data.PulsesUnfiltered = new List<BriefPulse>(data.Pulses);
                data.PulseCount = (ushort)Math.Min(ushort.MaxValue, data.Pulses.Count * Math.Max(1, (int)header.FramesPerSecond));
                data.FilteredPulseCount = data.PulseCount;
                descriptor.Data.Add(data);
            }
            return descriptor;
        }

        protected static T ReadStruct<T>(byte[] data, int offset, out int next) where T : struct
        {
            var size = System.Runtime.InteropServices.Marshal.SizeOf<T>();
            var part = new byte[size];
            Buffer.BlockCopy(data, offset, part, 0, size);
            next = offset + size;
            return JalvaRel.Data.Extensions.Deserialize<T>(part);
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            Stop();
            Player?.Dispose();
            Player = null;
            IsDisposed = true;
        }
    }
}
