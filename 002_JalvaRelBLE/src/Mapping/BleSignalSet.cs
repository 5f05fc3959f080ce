using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace JalvaRel.BLE.Mapping
{
    /// <summary>
    /// The raw registers an advertisement carries. Manufacturer data: byte 0 packet kind, bytes 1-4
    /// serial (little endian, always plain), then the register block: a count byte and that many
    /// entries of address (1 byte) and value (UInt16, little endian). For an encrypted template
    /// the block is AES-128 (ECB, whole 16-byte blocks) with the device key, and its plain text
    /// starts with the serial again, which tells a wrong key.
    /// </summary>
    public class BleSignalSet
    {
        public const int HEADERSIZE = 5;

        public uint Serial { get; set; }

        public List<BleSignal> Signals { get; } = new List<BleSignal>();

        public static BleSignalSet Create(BleData data, SignalGroup template, BleAesKey aes)
        {
            var payload = data.Payload;
            var result = new BleSignalSet { Serial = BitConverter.ToUInt32(payload, 1) };
            var block = new byte[payload.Length - HEADERSIZE];
            Buffer.BlockCopy(payload, HEADERSIZE, block, 0, block.Length);
            if (template != null && template.IsEncrypted)
            {
                if (aes?.Key == null)
                    throw new CryptographicException("No key for an encrypted device");
                block = Decrypt(block, aes.Key);
                if (BitConverter.ToUInt32(block, 0) != result.Serial)
                    throw new CryptographicException("Wrong key");
                var rest = new byte[block.Length - 4];
                Buffer.BlockCopy(block, 4, rest, 0, rest.Length);
                block = rest;
            }
            using (var reader = new BinaryReader(new MemoryStream(block)))
            {
                int count = reader.ReadByte();
                for (int i = 0; i < count; i++)
                    result.Signals.Add(new BleSignal { Address = reader.ReadByte(), Value = reader.ReadUInt16() });
            }
            return result;
        }

        private static byte[] Decrypt(byte[] block, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                return aes.DecryptEcb(block, PaddingMode.None);
            }
        }
    }
}
