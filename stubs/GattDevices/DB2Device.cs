// Part of the GATT device stand-in: the DB2 leak-current sensor. Its whole setup is one value (115 bytes,
// little-endian, packed): device number (UInt16), Bluetooth off, LoRa off; measure period s, LoRa send period min,
// phase, nominal / minimal current mA, warning / alarm threshold (floats), 16 bytes equipment name; calibration
// K, B (floats); LoRa DevEUI 16, AppEUI 16, AppKEY 32 bytes, data rate, power, pack type, ADR.
//   service 577fff99-82d4-4a2f-a4f5-8d8f1361e41d, setup 995e1924-dba0-4f47-bfca-f9bae52a2c71 (read / write)
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GattDevices
{
    public class DB2Device : GattDevice
    {
        public const string Service = UniversalDevice.Service;
        public const string Setup = UniversalDevice.Size;
        public const int SetupSize = 115;

        public DB2Device(string address) : base(address)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(BitConverter.ToUInt16(Convert.FromHexString(Address.Replace(":", "")), 4));
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write((byte)10);
            w.Write((byte)30);
            w.Write((byte)0);
            w.Write(100f);
            w.Write(5f);
            w.Write(1.5f);
            w.Write(3f);
            var name = new byte[16];
            Encoding.ASCII.GetBytes("DB2").CopyTo(name, 0);
            w.Write(name);
            w.Write(1f);
            w.Write(0f);
            w.Write(new byte[64]);
            w.Write((byte)0);
            w.Write((byte)14);
            w.Write((byte)0);
            w.Write((byte)1);
            Set(Setup, ms.ToArray());
        }

        public override IReadOnlyDictionary<string, string[]> Services { get; } = new Dictionary<string, string[]>
        {
            [Service] = new[] { Setup }
        };

        /// <summary>Only a whole setup is taken.</summary>
        protected override bool OnWrite(string service, string characteristic, byte[] value, Action<string, string, byte[]> notify) =>
            value.Length == SetupSize && base.OnWrite(service, characteristic, value, notify);
    }
}
