// Part of the GATT device stand-in: the ViPen vibration pen (the GTI7 and the ViPen-2 build on it). Its sensor
// sees one sine vibration (Frequency, VelocityPeak); the user data, the state and the waveform are computed from it.
//   service 378b4074-c2b8-45ff-894c-418739e60000
//   ...0001 user data (read): velocity ×0.01 mm/s RMS, acceleration ×0.1 m/s² RMS, kurtosis ×0.01,
//           temperature ×0.01 °C, battery mV, serial (Int16 ×4, UInt16 ×2, little-endian)
//   ...0002 control: write a UInt16 command (1 start, 2 stop, 3 off, 4 idle); read the UInt16 state
//           (bit 0 started, bit 1 data ready, 300 ms after the start)
//   ...0003 waveform request: write {0x10 velocity | 0x11 acceleration, 0}; the waveform is notified on ...0004
//           (0x0D7A bytes: wave id, coefficient, 92 reserved bytes, then 25 blocks of: block number, wave id,
//           64 Int16 samples)
using System;
using System.Collections.Generic;
using System.IO;

namespace GattDevices
{
    public class ViPenDevice : GattDevice
    {
        public const string Service = "378b4074-c2b8-45ff-894c-418739e60000";
        public const string Reading = "3890be9f-3a5e-459d-b799-102365770001";
        public const string Control = "3890be9f-3a5e-459d-b799-102365770002";
        public const string WaveControl = "3890be9f-3a5e-459d-b799-102365770003";
        public const string WaveRead = "3890be9f-3a5e-459d-b799-102365770004";

        /// <summary>Samples per second of the waveform.</summary>
        public const double SampleRate = 1600;

        protected DateTime? _started;
        protected bool _hasData;
        protected uint _waveId;

        public ViPenDevice(string address) : base(address)
        {
        }

        public double Frequency { get; set; } = 25;

        /// <summary>Peak velocity of the vibration, mm/s.</summary>
        public double VelocityPeak { get; set; } = 4;

        public double Temperature { get; set; } = 24.5;

        public override IReadOnlyDictionary<string, string[]> Services { get; } = new Dictionary<string, string[]>
        {
            [Service] = new[] { Reading, Control, WaveControl, WaveRead }
        };

        public double VelocityRms => VelocityPeak / Math.Sqrt(2);

        /// <summary>m/s² RMS.</summary>
        public double AccelerationRms => 2 * Math.PI * Frequency * VelocityPeak / 1000 / Math.Sqrt(2);

        protected ushort State
        {
            get
            {
                ushort state = 0;
                if (_started.HasValue)
                {
                    state |= 1;
                    if (DateTime.UtcNow - _started.Value >= TimeSpan.FromMilliseconds(300))
                        _hasData = true;
                }
                return (ushort)(state | (_hasData ? 2 : 0));
            }
        }

        public override byte[] Read(string service, string characteristic)
        {
            switch (characteristic)
            {
                case Reading:
                    var ms = new MemoryStream();
                    var w = new BinaryWriter(ms);
                    w.Write((short)Math.Round(VelocityRms * 100));
                    w.Write((short)Math.Round(AccelerationRms * 10));
                    w.Write((short)150); // a sine's kurtosis, 1.5
                    w.Write((short)Math.Round(Temperature * 100));
                    w.Write((ushort)3700);
                    w.Write(BitConverter.ToUInt16(Convert.FromHexString(Address.Replace(":", "")), 4));
                    return ms.ToArray();
                case Control:
                    return BitConverter.GetBytes(State);
                default:
                    return base.Read(service, characteristic);
            }
        }

        protected override bool OnWrite(string service, string characteristic, byte[] value, Action<string, string, byte[]> notify)
        {
            if (characteristic == Control && value.Length >= 2)
            {
                switch (BitConverter.ToUInt16(value, 0))
                {
                    case 1: _started = DateTime.UtcNow; _hasData = false; break;
                    case 2: _ = State; _started = null; break;
                    case 3: case 4: _started = null; break;
                }
                return true;
            }
            if (characteristic == WaveControl && value.Length >= 1 && (value[0] == 0x10 || value[0] == 0x11))
            {
                NotifyBlock(notify, Service, WaveRead, Waveform(value[0] == 0x11));
                return true;
            }
            return base.OnWrite(service, characteristic, value, notify);
        }

        /// <summary>The waveform (velocity mm/s or acceleration m/s²) as the pen sends it.</summary>
        byte[] Waveform(bool acceleration)
        {
            var id = ++_waveId;
            float coeff = 0.01f;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(id);
            w.Write(coeff);
            w.Write(new byte[92]);
            for (int b = 0; b < 25; b++)
            {
                w.Write((ushort)b);
                w.Write(id);
                for (int i = 0; i < 64; i++)
                    w.Write((short)Math.Round(Sample(b * 64 + i, acceleration) / coeff));
            }
            return ms.ToArray();
        }

        protected double Sample(int n, bool acceleration)
        {
            var phase = 2 * Math.PI * Frequency * n / SampleRate;
            return acceleration
                ? 2 * Math.PI * Frequency * VelocityPeak / 1000 * Math.Cos(phase)
                : VelocityPeak * Math.Sin(phase);
        }
    }
}
