// Part of the GATT device stand-in: the ViBlock vibration unit. Its three channels (vertical, cross, axial) see
// the machine's rotation (RotationHz) and its 2nd and 3rd harmonics; the diagnosis and the raw signal are
// computed from them. Structures little-endian, packed:
//   setup (80 bytes): serial UInt32, name 16, version UInt16, measure type, equipment, bearing, freq1, freq2
//     (floats), rolling count, fan count, measure interval min (UInt16), velocity warning / alarm / start level
//     (floats), BT on, LoRa on, LoRa EUI 8, data rate, power, ADR, LoRa send min (UInt16), send harmonics,
//     vpo 3, coeff float ×3
//   clock (7 bytes): year UInt16, month, day, hour, minute, second
//   diagnosis (255 bytes): vpo 3, state (0 good, 1 warning, 2 alarm), resource %, online min (UInt32), next
//     repair days (UInt16), defects (UInt32), then per channel 10 × (frequency, amplitude mm/s) floats
//   raw signal (12307 bytes): vpo 3, sampling rate (float), coeff float ×3, 2048 × 3 Int16 samples (interleaved):
//     acceleration, sample × coeff m/s² (the app integrates it to the velocity spectrum)
//   service 0000fff0-0000-1000-8000-00805f9b34fb: fff1 data (write 1 raw signal, 2 diagnosis; notified on fff1),
//   fff2 setup (read / write), fff3 clock (read / write), fff4 counter (read: measurements made), fff5 default
//   (write 0xAA: factory setup)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GattDevices
{
    public class ViBlockDevice : GattDevice
    {
        public const string Service = "0000fff0-0000-1000-8000-00805f9b34fb";
        public const string Data = "0000fff1-0000-1000-8000-00805f9b34fb";
        public const string Setup = "0000fff2-0000-1000-8000-00805f9b34fb";
        public const string Time = "0000fff3-0000-1000-8000-00805f9b34fb";
        public const string Counter = "0000fff4-0000-1000-8000-00805f9b34fb";
        public const string Default = "0000fff5-0000-1000-8000-00805f9b34fb";
        public const int SetupSize = 80;
        public const float SampleRate = 2560;

        static readonly double[] ChannelScale = { 1.0, 0.7, 0.4 };
        readonly DateTime _poweredOn = DateTime.UtcNow;
        TimeSpan _clockOffset;
        uint _measurements;

        public ViBlockDevice(string address) : base(address)
        {
            Set(Setup, FactorySetup());
        }

        public double RotationHz { get; set; } = 24.5;

        /// <summary>Peak velocity of the 1st harmonic on the vertical channel, mm/s.</summary>
        public double VelocityPeak { get; set; } = 3;

        public override IReadOnlyDictionary<string, string[]> Services { get; } = new Dictionary<string, string[]>
        {
            [Service] = new[] { Data, Setup, Time, Counter, Default }
        };

        byte[] FactorySetup()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(BitConverter.ToUInt32(Convert.FromHexString(Address.Replace(":", "")), 2));
            var name = new byte[16];
            Encoding.ASCII.GetBytes("ViBlock").CopyTo(name, 0);
            w.Write(name);
            w.Write((ushort)0x0102);
            w.Write((byte)0); w.Write((byte)0); w.Write((byte)0);
            w.Write((float)RotationHz); w.Write(0f);
            w.Write((byte)9); w.Write((byte)0);
            w.Write((ushort)60);
            w.Write(4.5f); w.Write(7.1f); w.Write(0.5f);
            w.Write((byte)1); w.Write((byte)0);
            w.Write(new byte[8]);
            w.Write((byte)0); w.Write((byte)14); w.Write((byte)1);
            w.Write((ushort)60);
            w.Write((byte)1);
            w.Write(new byte[] { 1, 2, 3 });
            w.Write(1f); w.Write(1f); w.Write(1f);
            return ms.ToArray();
        }

        float SetupFloat(int offset) => BitConverter.ToSingle(Get(Setup), offset);

        public override byte[] Read(string service, string characteristic)
        {
            switch (characteristic)
            {
                case Time:
                    var t = DateTime.Now + _clockOffset;
                    var ms = new MemoryStream();
                    var w = new BinaryWriter(ms);
                    w.Write((ushort)t.Year);
                    w.Write(new[] { (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute, (byte)t.Second });
                    return ms.ToArray();
                case Counter:
                    return BitConverter.GetBytes(_measurements);
                default:
                    return base.Read(service, characteristic);
            }
        }

        protected override bool OnWrite(string service, string characteristic, byte[] value, Action<string, string, byte[]> notify)
        {
            switch (characteristic)
            {
                case Setup:
                    return value.Length == SetupSize && base.OnWrite(service, characteristic, value, notify);
                case Time when value.Length >= 7:
                    var t = new DateTime(BitConverter.ToUInt16(value, 0), value[2], value[3], value[4], value[5], value[6]);
                    _clockOffset = t - DateTime.Now;
                    return true;
                case Default when value.Length == 1 && value[0] == 0xAA:
                    Set(Setup, FactorySetup());
                    return true;
                case Data when value.Length >= 1 && (value[0] == 1 || value[0] == 2):
                    _measurements++;
                    NotifyBlock(notify, Service, Data, value[0] == 1 ? Signal() : Diagnosis());
                    return true;
            }
            return false;
        }

        byte[] Vpo => Get(Setup).Skip(65).Take(3).ToArray();

        /// <summary>RMS velocity of a channel over its three harmonics, mm/s.</summary>
        double ChannelRms(int channel) =>
            Math.Sqrt(Enumerable.Range(1, 3).Sum(k => Math.Pow(VelocityPeak * ChannelScale[channel] / k, 2) / 2));

        byte[] Diagnosis()
        {
            var rms = ChannelRms(0);
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Vpo);
            w.Write((byte)(rms >= SetupFloat(41) ? 2 : rms >= SetupFloat(37) ? 1 : 0));
            w.Write((byte)Math.Max(0, 100 - (int)(rms * 5)));
            w.Write((uint)(DateTime.UtcNow - _poweredOn).TotalMinutes);
            w.Write((ushort)365);
            w.Write(0u);
            for (int channel = 0; channel < 3; channel++)
                for (int k = 1; k <= 10; k++)
                {
                    w.Write(k <= 3 ? (float)(RotationHz * k) : 0f);
                    w.Write(k <= 3 ? (float)(VelocityPeak * ChannelScale[channel] / k / Math.Sqrt(2)) : 0f);
                }
            return ms.ToArray();
        }

        byte[] Signal()
        {
            const float coeff = 0.001f;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Vpo);
            w.Write(SampleRate);
            w.Write(coeff); w.Write(coeff); w.Write(coeff);
            for (int n = 0; n < 2048; n++)
                for (int channel = 0; channel < 3; channel++)
                {
                    // The k-th harmonic's velocity peak is VelocityPeak / k mm/s, so its acceleration peak is
                    // 2π RotationHz VelocityPeak / 1000 m/s² for every k.
                    double a = 0;
                    for (int k = 1; k <= 3; k++)
                        a += 2 * Math.PI * RotationHz * VelocityPeak * ChannelScale[channel] / 1000 * Math.Cos(2 * Math.PI * RotationHz * k * n / SampleRate);
                    w.Write((short)Math.Round(a / coeff));
                }
            return ms.ToArray();
        }
    }
}
