// Part of the GATT device stand-in: a sensor with universal settings (WS4, VS3, M10, M35, ...): its settings are
// a MultipurposeDataset (017), channel 0xFFFF: Pn (PIN), Ma (Modbus address), Mb/Mp/Ms (baud rate, parity,
// stop bits), Ke (AES key).
//   service 577fff99-82d4-4a2f-a4f5-8d8f1361e41d
//   995e1924... size: read the settings' length (Int32); write the length of the settings about to be written
//   55a5947a... settings: written in chunks until the length is reached, then merged into the device's settings;
//               notified whole after a 1 is written to 9a738a00... (start)
using System;
using System.Collections.Generic;
using System.IO;
using netExtensionLib.Dataset;

namespace GattDevices
{
    public class UniversalDevice : GattDevice
    {
        public const string Service = "577fff99-82d4-4a2f-a4f5-8d8f1361e41d";
        public const string Setup = "55a5947a-d036-4968-9284-27e2ca7e334a";
        public const string Size = "995e1924-dba0-4f47-bfca-f9bae52a2c71";
        public const string Start = "9a738a00-e9e4-4551-aa46-974c3284806d";
        public const string Scan = "a64e49a6-aac9-4f5c-9e83-5758cfd87b14";
        public const string Id = "5f862c84-fafb-45f0-8598-ed8523cad7bf";

        readonly MemoryStream _incoming = new MemoryStream();
        int _expected;

        public UniversalDevice(string address) : base(address)
        {
            var c = Settings.GetOrCreate(0xFFFF);
            c.AddUInt("Pn", 0);
            c.AddByte("Ma", 1);
            c.AddByte("Mb", 3);
            c.AddByte("Mp", 0);
            c.AddByte("Ms", 0);
            c.AddByteArray("Ke", new byte[16]);
        }

        public MultipurposeDataset Settings { get; } = new MultipurposeDataset();

        public override IReadOnlyDictionary<string, string[]> Services { get; } = new Dictionary<string, string[]>
        {
            [Service] = new[] { Setup, Size, Start, Scan, Id }
        };

        public override byte[] Read(string service, string characteristic)
        {
            lock (Settings)
                return characteristic == Size ? BitConverter.GetBytes(Settings.ToByteArray().Length) : base.Read(service, characteristic);
        }

        protected override bool OnWrite(string service, string characteristic, byte[] value, Action<string, string, byte[]> notify)
        {
            lock (Settings)
            {
                switch (characteristic)
                {
                    case Size when value.Length >= 4:
                        _expected = BitConverter.ToInt32(value, 0);
                        _incoming.SetLength(0);
                        return true;
                    case Setup:
                        _incoming.Write(value, 0, value.Length);
                        if (_incoming.Length >= _expected && _expected > 0)
                        {
                            Merge(MultipurposeDataset.Parse(_incoming.ToArray()));
                            _expected = 0;
                        }
                        return true;
                    case Start when value.Length >= 1 && value[0] == 1:
                        NotifyBlock(notify, Service, Setup, Settings.ToByteArray());
                        return true;
                }
            }
            return base.OnWrite(service, characteristic, value, notify);
        }

        void Merge(MultipurposeDataset changes)
        {
            foreach (var channel in changes.Channels)
            {
                var own = Settings.GetOrCreate(channel.Key);
                foreach (var parameter in channel.Value.Parameters)
                    own.Parameters[parameter.Key] = MultipurposeDatasetParameter.CreateFromParameter(own, parameter.Value);
            }
        }
    }
}
