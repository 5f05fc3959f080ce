// Part of the GATT device stand-in: one BLE device by address, with its services and characteristic values.
// A read gives the value last stored; a write stores it and may answer with notifications. Every device also has
// the firmware service of the app's firmware plugin:
//   service 6e400000-b5a3-f393-e0a9-e50e24dcca9e
//   ...0001 control: write 01 <length UInt32> starts an image, 02 installs it (when whole), 03 <type> prepares a
//           data block of that type
//   ...0002 data: write the next piece of the image; read the next piece (up to 180 bytes) of the block
//   ...0003 size: read the length of the prepared block (UInt32)
//   ...0004 name: write the Bluetooth name (UTF-8)
using System;
using System.Collections.Generic;
using System.Linq;

namespace GattDevices
{
    public abstract class GattDevice
    {
        readonly Dictionary<string, byte[]> _values = new Dictionary<string, byte[]>();

        protected GattDevice(string address)
        {
            Address = NormalizeAddress(address);
        }

        /// <summary>The address as "AA:BB:CC:DD:EE:FF".</summary>
        public string Address { get; }

        /// <summary>The writes the device took, in order (service, characteristic, value).</summary>
        public List<(string Service, string Characteristic, byte[] Value)> Writes { get; } = new List<(string, string, byte[])>();

        public static string NormalizeAddress(string address) => address.Trim().Replace('-', ':').ToUpperInvariant();

        /// <summary>Each service with its characteristics (UUIDs in lower case).</summary>
        public abstract IReadOnlyDictionary<string, string[]> Services { get; }

        public const string FirmwareService = "6e400000-b5a3-f393-e0a9-e50e24dcca9e";
        const string FirmwareControl = "6e400001-b5a3-f393-e0a9-e50e24dcca9e";
        const string FirmwareData = "6e400002-b5a3-f393-e0a9-e50e24dcca9e";
        const string FirmwareSize = "6e400003-b5a3-f393-e0a9-e50e24dcca9e";
        const string FirmwareName = "6e400004-b5a3-f393-e0a9-e50e24dcca9e";

        readonly System.IO.MemoryStream _image = new System.IO.MemoryStream();
        long _imageLength;
        byte[] _block = Array.Empty<byte>();
        int _blockOffset;

        /// <summary>The firmware image installed last (null: the one the device came with).</summary>
        public byte[] Firmware { get; private set; }

        /// <summary>The Bluetooth name written last.</summary>
        public string Name { get; private set; }

        /// <summary>The services the device answers: its own and the firmware service.</summary>
        public IEnumerable<KeyValuePair<string, string[]>> AllServices =>
            Services.Append(new KeyValuePair<string, string[]>(FirmwareService, new[] { FirmwareControl, FirmwareData, FirmwareSize, FirmwareName }));

        public bool Has(string service, string characteristic) =>
            AllServices.Any(s => s.Key == service && s.Value.Contains(characteristic));

        /// <summary>Takes an image that came whole through the firmware service.</summary>
        protected virtual void Installed(byte[] image)
        {
        }

        /// <summary>The data block of a type (firmware control 03); empty when the device has none.</summary>
        protected virtual byte[] DataBlock(int type) => Array.Empty<byte>();

        byte[] ReadFirmware(string characteristic)
        {
            lock (_image)
            {
                if (characteristic == FirmwareSize)
                    return BitConverter.GetBytes((uint)_block.Length);
                if (characteristic != FirmwareData)
                    return Array.Empty<byte>();
                var piece = _block.Skip(_blockOffset).Take(180).ToArray();
                _blockOffset += piece.Length;
                return piece;
            }
        }

        bool WriteFirmware(string characteristic, byte[] value)
        {
            lock (_image)
            {
                switch (characteristic)
                {
                    case FirmwareName:
                        Name = System.Text.Encoding.UTF8.GetString(value);
                        return true;
                    case FirmwareData:
                        _image.Write(value, 0, value.Length);
                        return _image.Length <= _imageLength;
                    case FirmwareControl when value.Length >= 5 && value[0] == 1:
                        _imageLength = BitConverter.ToUInt32(value, 1);
                        _image.SetLength(0);
                        return true;
                    case FirmwareControl when value.Length >= 1 && value[0] == 2:
                        if (_image.Length != _imageLength)
                            return false;
                        Firmware = _image.ToArray();
                        Installed(Firmware);
                        return true;
                    case FirmwareControl when value.Length >= 2 && value[0] == 3:
                        _block = DataBlock(value[1]);
                        _blockOffset = 0;
                        return true;
                }
                return false;
            }
        }

        protected byte[] Get(string characteristic) { lock (_values) return _values.TryGetValue(characteristic, out var v) ? v : null; }

        protected void Set(string characteristic, byte[] value) { lock (_values) _values[characteristic] = value; }

        /// <summary>The characteristic's value; null refuses the read.</summary>
        public virtual byte[] Read(string service, string characteristic) =>
            service == FirmwareService ? ReadFirmware(characteristic) : Get(characteristic) ?? Array.Empty<byte>();

        /// <summary>Takes a written value; false refuses it. Notifications to send afterwards go to notify.</summary>
        public bool Write(string service, string characteristic, byte[] value, Action<string, string, byte[]> notify)
        {
            lock (Writes)
                Writes.Add((service, characteristic, value));
            if (service == FirmwareService)
                return WriteFirmware(characteristic, value);
            return OnWrite(service, characteristic, value, notify);
        }

        protected virtual bool OnWrite(string service, string characteristic, byte[] value, Action<string, string, byte[]> notify)
        {
            Set(characteristic, value);
            return true;
        }

        /// <summary>Sends a block as notifications of at most 128 bytes each.</summary>
        protected static void NotifyBlock(Action<string, string, byte[]> notify, string service, string characteristic, byte[] block)
        {
            for (int offset = 0; offset < block.Length; offset += 128)
                notify(service, characteristic, block.Skip(offset).Take(128).ToArray());
        }
    }
}
