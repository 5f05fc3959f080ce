// Part of the GATT device stand-in: the FDM motor diagnostic unit. It has only the firmware service; its data
// blocks (firmware control 03 <type>), little-endian, packed:
//   1, 2  current spectrum (long / short): line steps of the short and long spectrum (Hz), ADC-to-current
//         factor (floats), 4 reserved bytes, then 1024 UInt16 lines: the 50 Hz supply line and the rotor's
//         sidebands (Slip)
//   3     settings (74 bytes): header (length UInt32, CRC UInt16, id UInt16), tech index 10 bytes, rotor speed,
//         ball counts of bearings 1 and 2 (UInt16), 50 reserved bytes; new settings come as an image through
//         the firmware service (8-byte header: length UInt32, CRC UInt16, reserved UInt16, then the settings)
//   4     diagnosis (88 bytes): header, rotor bars (left / right sideband Hz, amplitude difference dB, result),
//         air gap (left / right Hz, result), stator (3 × left / right Hz, result), bearings (8 floats, result)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GattDevices
{
    public class FdmDevice : GattDevice
    {
        public const int SettingsSize = 74;
        byte[] _settings;

        public FdmDevice(string address) : base(address)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write((uint)SettingsSize); w.Write((ushort)0); w.Write((ushort)3);
            var tech = new byte[10];
            Encoding.ASCII.GetBytes("M-01").CopyTo(tech, 0);
            w.Write(tech);
            w.Write((ushort)1480); w.Write((ushort)8); w.Write((ushort)9);
            w.Write(new byte[50]);
            _settings = ms.ToArray();
        }

        /// <summary>Slip of the rotor (the rotor bars' sidebands sit at 50 Hz × (1 ± 2 Slip)).</summary>
        public double Slip { get; set; } = 0.0133;

        public byte[] Settings => _settings;

        public override IReadOnlyDictionary<string, string[]> Services { get; } = new Dictionary<string, string[]>();

        protected override void Installed(byte[] image)
        {
            if (image.Length == 8 + SettingsSize && BitConverter.ToUInt32(image, 0) == SettingsSize)
                _settings = image.Skip(8).ToArray();
        }

        protected override byte[] DataBlock(int type)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            switch (type)
            {
                case 1:
                case 2:
                    float longStep = 0.1f, shortStep = 0.5f, factor = 0.01f;
                    w.Write(shortStep); w.Write(longStep); w.Write(factor); w.Write(0u);
                    var step = type == 2 ? shortStep : longStep;
                    for (int i = 0; i < 1024; i++)
                    {
                        var f = i * step;
                        double amps = Near(f, 50, step) ? 10 : Near(f, 50 * (1 - 2 * Slip), step) || Near(f, 50 * (1 + 2 * Slip), step) ? 0.05 : 0.001;
                        w.Write((ushort)Math.Round(amps / factor));
                    }
                    break;
                case 3:
                    w.Write(_settings);
                    break;
                case 4:
                    w.Write(88u); w.Write((ushort)0); w.Write((ushort)4);
                    w.Write((float)(50 * (1 - 2 * Slip))); w.Write((float)(50 * (1 + 2 * Slip))); w.Write(46f); w.Write((byte)2);
                    w.Write(25f); w.Write(75f); w.Write((byte)1);
                    foreach (var k in new[] { 1, 2, 3 }) { w.Write(50f * k - 12.5f); w.Write(50f * k + 12.5f); }
                    w.Write((byte)1);
                    foreach (var f in new[] { 148f, 91f, 0f, 0f, 162f, 98f, 0f, 0f })
                        w.Write(f);
                    w.Write((byte)1);
                    break;
            }
            return ms.ToArray();
        }

        static bool Near(double f, double target, double step) => Math.Abs(f - target) < step / 2;
    }
}
