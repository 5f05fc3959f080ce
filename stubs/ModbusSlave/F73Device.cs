// Stands in for the F73 side (function 73) of a device on the network, on ModbusTcpSlave.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;

namespace ModbusSlave
{
    /// <summary>
    /// The F73 side (function 73) of a device on the Modbus slave stand-in: status registers
    /// 32000..32004, configuration read (1, 68), write (2, 69) and apply (3), V2 block map (64),
    /// headers (65) and block data (66), and custom reads keyed by (command, RecNum).
    /// </summary>
    public sealed class F73Device
    {
        private readonly ModbusTcpSlave _slave;
        private byte[] _pending = new byte[0];
        public byte[] Config { get; private set; } = new byte[0];
        public byte[] BlockHeaders = new byte[0];
        public Dictionary<ushort, byte[]> Blocks = new Dictionary<ushort, byte[]>();
        public Dictionary<(uint, uint), byte[]> Custom = new Dictionary<(uint, uint), byte[]>();
        public int Chunk = 1000;

        public F73Device(ModbusTcpSlave slave, ushort version, byte[] config)
        {
            _slave = slave;
            slave.HoldingRegisters[32000] = version;
            SetConfig(config);
            slave.CustomFunction = (f, d) => f == 73 ? Answer(d) : null;
        }

        private void SetConfig(byte[] config)
        {
            Config = config;
            _slave.HoldingRegisters[32002] = (ushort)config.Length;
            _slave.HoldingRegisters[32004]++;
        }

        private byte[] Answer(byte[] d)
        {
            uint cmd = U32(d, 0), rec = U32(d, 4), off = U32(d, 8), size = U32(d, 12);
            byte[] payload = d.Skip(18).ToArray();
            switch (cmd)
            {
                case 1: return Reply(cmd, rec, off, Slice(Config, off, size), 0);
                case 2: case 69:
                    if (off == 0) _pending = new byte[0];
                    _pending = _pending.Take((int)off).Concat(payload).ToArray();
                    if (cmd == 69) SetConfig(_pending);
                    return Reply(cmd, rec, off, new byte[0], (ushort)(cmd == 69 ? 65 : 0));
                case 3: SetConfig(_pending); return Reply(cmd, rec, off, new byte[0], 0);
                case 64: return Reply(cmd, rec, off, new byte[] { 0, 0, 0, 0, 1, 0, 0, 0 }, 0);
                case 65: return Stream(cmd, rec, off, BlockHeaders);
                case 66: return Stream(cmd, rec, off, Blocks[BinaryPrimitives.ReadUInt16LittleEndian(payload)]);
                case 68: return Stream(cmd, rec, off, Config);
                default: return Reply(cmd, rec, off, Slice(Custom[(cmd, rec)], off, size), 0);
            }
        }

        private byte[] Stream(uint cmd, uint rec, uint off, byte[] all)
        {
            var part = Slice(all, off, 0);
            return Reply(cmd, rec, off, part, (ushort)(off + part.Length >= all.Length ? 65 : 0));
        }

        private byte[] Slice(byte[] all, uint off, uint size)
        {
            int n = Math.Min(size == 0 ? Chunk : Math.Min((int)size, Chunk), Math.Max(0, all.Length - (int)off));
            return all.Skip((int)off).Take(n).ToArray();
        }

        private static byte[] Reply(uint cmd, uint rec, uint off, byte[] data, ushort errors)
        {
            var r = new byte[18 + data.Length];
            BinaryPrimitives.WriteUInt32LittleEndian(r.AsSpan(0), cmd);
            BinaryPrimitives.WriteUInt32LittleEndian(r.AsSpan(4), rec);
            BinaryPrimitives.WriteUInt32LittleEndian(r.AsSpan(8), off);
            BinaryPrimitives.WriteUInt32LittleEndian(r.AsSpan(12), (uint)data.Length);
            BinaryPrimitives.WriteUInt16LittleEndian(r.AsSpan(16), errors);
            data.CopyTo(r, 18);
            return r;
        }

        private static uint U32(byte[] d, int i) => BinaryPrimitives.ReadUInt32LittleEndian(d.AsSpan(i));
    }
}
