// Part of the GATT device stand-in: the GTI7 test generator. It is reached through the ViPen's control (its
// service too) and takes its commands on its own service: UInt16 words, little-endian, written to
//   service 32e67e4e-054d-4527-8790-28ac2e500000, characteristic 346f756f-d837-4622-b687-e7a0d1f60002:
//   0x0001 high voltage on, 0x0002 stop, 0x0003 off, 0x0004 idle, 0x06vv voltage vv, 0x05ff frequency index ff
using System;
using System.Collections.Generic;
using System.Linq;

namespace GattDevices
{
    public class Gti7Device : ViPenDevice
    {
        public const string CommandService = "32e67e4e-054d-4527-8790-28ac2e500000";
        public const string Command = "346f756f-d837-4622-b687-e7a0d1f60002";

        public Gti7Device(string address) : base(address)
        {
        }

        public override IReadOnlyDictionary<string, string[]> Services { get; } = new Dictionary<string, string[]>
        {
            [Service] = new[] { Reading, Control, WaveControl, WaveRead },
            [CommandService] = new[] { Command }
        };

        public bool HighVoltage { get; private set; }

        public bool PoweredOff { get; private set; }

        public int Voltage { get; private set; }

        public int FrequencyIndex { get; private set; }

        protected override bool OnWrite(string service, string characteristic, byte[] value, Action<string, string, byte[]> notify)
        {
            if (characteristic != Command)
                return base.OnWrite(service, characteristic, value, notify);
            if (value.Length < 2)
                return false;
            var word = BitConverter.ToUInt16(value, 0);
            switch (word >> 8)
            {
                case 0x06: Voltage = word & 0xFF; break;
                case 0x05: FrequencyIndex = word & 0xFF; break;
                case 0x00 when word == 1: HighVoltage = true; PoweredOff = false; break;
                case 0x00 when word == 2 || word == 4: HighVoltage = false; break;
                case 0x00 when word == 3: HighVoltage = false; PoweredOff = true; break;
                default: return false;
            }
            Set(Command, value);
            return true;
        }
    }
}
